/*
 * Names the statistics counters; TotalUser and Onlines are aliases for Register and Online.
 */
namespace Meta.Passport
{
    public enum StatisticsKey
    {
        Online,

        Register,

        Login,

        TotalUser = Register,

        Onlines = Online,
    }

}

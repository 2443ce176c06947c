/*
 * Enumerates three named styles, Least, Detailed and Image, as plain constants.
 */
namespace Meta.Controls
{
    public enum AsyncTaskInfoStyle
    {
        Least,
        Detailed,
        Image
    }
}

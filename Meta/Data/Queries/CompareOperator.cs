namespace Meta.Data.Queries
{
    /// <summary>
    /// Comparison used between a field and its value in a query condition.
    /// </summary>
    public enum CompareOperator
    {
        Equal, // =
        Less, // <
        More, // >
        Between,
        Like,//Like '%'
        In,//select * from table where id in()
        Exist
    }
}

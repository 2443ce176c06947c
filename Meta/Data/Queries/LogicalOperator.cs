/*
 * Lists the two logical operators, And and Or, for combining conditions.
 */
namespace Meta.Data.Queries
{
    public enum LogicalOperator
    {
        And, // And
        Or // Or
    }
}

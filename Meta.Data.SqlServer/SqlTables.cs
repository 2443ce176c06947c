/*
 * Collects joined table names with their ON conditions and renders them as a chain of LEFT OUTER
 * JOIN clauses in insertion order.
 */
namespace Meta.Data
{
    using System.Collections.Specialized;

    class SqlTables : NameValueCollection
    {
        public SqlTables()
        {
        }

        internal string ToSqlText()
        {
            string t = string.Empty;
            foreach (string k in this)
            {
                t = t + " LEFT OUTER JOIN  " + k + " on " + this[k];
            }
            return t;
        }
    }
}

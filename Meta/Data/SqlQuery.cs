/*
 * Holds a condition text together with its SqlParameters so that one condition can drive several
 * commands. AddTo copies the parameters into each command, and SqlHelper places the text after
 * where or, when it begins with order by, after a space.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Meta.Data
{
    /// <summary>
    /// 查询条件: 不带 where 的条件语句及其参数
    /// </summary>
    public class SqlQuery
    {
        private string sqlString;
        private List<SqlParameter> sqlParams = new List<SqlParameter>();

        public SqlQuery()
            : this("")
        {
        }

        public SqlQuery(string sql)
        {
            sqlString = sql;
        }

        /// <summary>
        /// 条件语句(不带 where), 可以 order by 开头
        /// </summary>
        public string SqlString
        {
            get { return sqlString; }
            set { sqlString = value; }
        }

        /// <summary>
        /// 条件语句中 @名称 的参数
        /// </summary>
        public List<SqlParameter> SqlParams
        {
            get { return sqlParams; }
        }

        /// <summary>
        /// 清除非法Sql字段
        /// </summary>
        public static string CleanSqlString(string sql)
        {
            return Query.CleanSqlString(sql);
        }

        internal void AddTo(SqlCommand cmd)
        {
            foreach (SqlParameter p in sqlParams)
            {
                // Each parameter is cloned so that this list is never tied to one command and
                // stays reusable.
                cmd.Parameters.Add((SqlParameter)((ICloneable)p).Clone());
            }
        }
    }
}

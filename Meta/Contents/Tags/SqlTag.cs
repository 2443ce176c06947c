/*
 * Feeds a data list with the rows of the query given in the sql attribute. The query runs against
 * the constr attribute, or against the metasql connection string from configuration when constr is
 * empty, and all rows are loaded into a DataTable.
 */
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// sql 数据读取 
    /// </summary>
	public class SqlTag : DataList
	{
        public SqlTag(string expression):base(expression){}
        public SqlTag(string att, string par) : base(att, par) { }
        /// <summary>
        /// 返回数据提供对象
        /// </summary>
        /// <returns>数据提供对象</returns>
        protected override object GetProvider()
        {
            string sql = Attributes["sql"];
            string constr = Attributes["constr"];

            if (string.IsNullOrEmpty(constr))
            {
                // The attribute's connection string takes precedence; the configured metasql entry
                // is only the fallback.
                constr = ConfigurationManager.ConnectionStrings["metasql"].ConnectionString;
            }

            return GetData(sql, constr);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="constr">连接字符串</param>
        /// <returns>结果</returns>
        private DataTable GetData(string sql, string constr)
        {
            // The adapter opens and closes the connection itself during Fill. The using block
            // disposes the adapter when done.
            using (SqlDataAdapter myCommand = new SqlDataAdapter(sql, constr))
            {
                DataTable dt = new DataTable();
                myCommand.Fill(dt);
                return dt;
            }
        }
	}
}

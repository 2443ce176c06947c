/*
 * Reads application-wide data settings from the configuration file: the application base path, the
 * selected connection string with its data source rewritten through MContext.MapPath, the data log
 * file name and the data-test flag. It also queries the database server version through
 * SqlDataBase. Every property except AppPath re-reads its source on each access.
 */
using System;
using System.Configuration;
using System.Data.OleDb;
using System.Text.RegularExpressions;

namespace Meta.Data
{
    /// <summary>
    /// 数据存取应用程序的全局设置的信息。
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// 获取应用程序路径
        /// </summary>
        public static string AppPath
        {
            get
            {
                // Computed once from the AppDomain's application base and cached in the static
                // field.
                if (_appPath == null)
                {
                    _appPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                }
                return _appPath;
            }
        }
        private static string _appPath;

        /// <summary>
        /// Matches a "source=" setting in the connection string, with an optional ' or " around the
        /// value that must close with the same character before a ';' or the end.
        /// </summary>
        static readonly Regex expRegex = new Regex("\\s*source\\s*=\\s*(?<op>['\"\"]?)(?<source>.+?)\\k<op>(?=\\s*(;|$))", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        /// <returns>获取连接字符串</returns>
        public static string ConnectionString
        {
            get
            {
                try
                {
                    // The appSettings entry chooses which connection string to use, defaulting to
                    // "access".
                    string key = ConfigurationManager.AppSettings["connectionStringKey"];
                    if (string.IsNullOrEmpty(key))
                        key = "access";
                    string str = ConfigurationManager.ConnectionStrings[key].ConnectionString;
                    // Any failure, including a missing connection string entry, is replaced by an
                    // MException.
                    return expRegex.Replace(str, SetPath);
                }
                catch
                {
                    throw new Meta.MException("数据库连接配置不正确！");
                }
            }
        }

        static string SetPath(Match match)
        {
            var source = (string)match.Groups["source"].Value;
            // Offset of the value within the match, e.g. for source='db.mdb' it is 8, so the
            // prefix source=' and the closing quote are kept around the mapped path.
            var start = match.Groups["source"].Index - match.Index;
            return match.Value.Substring(0, start) + MContext.MapPath(source) + match.Value.Substring(start + source.Length);
        }

        /// <summary>
        /// 获取数据日志的文件名
        /// </summary>
        public static string Logfilename
        {
            get
            {
                string n = ConfigurationManager.AppSettings["data_logfilename"];
                // Falls back to \log\metadata.txt when the setting is absent or empty.
                if (string.IsNullOrEmpty(n))
                    n = "\\log\\metadata.txt";
                return n;
            }
        }

        /// <summary>
        /// 是否进行数据测试
        /// </summary>
        public static bool DataTest
        {
            get
            {
                string _test = ConfigurationManager.AppSettings["dataTest"];
                if (string.IsNullOrEmpty(_test))
                    return false;
                // Only "true" in any letter case enables data testing; anything else is false.
                return _test.ToLower() == "true";
            }
        }

        /// <summary>
        /// 获取db版本号
        /// </summary>
        public static string _sql_version
        {
            get
            {
                // Runs the @@version query and returns the result as text.
                string sqlstr = "select   @@version";
                return new SqlDataBase().ExecuteScalar(sqlstr).ToString();
            }
        }

        /// <summary>
        /// 获取server 版本号
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static string sql_version(OleDbConnection conn)
        {
            string sqlstr = "select   @@version";
            // Same version query, run over the connection passed in.
            return new SqlDataBase(conn).ExecuteScalar(sqlstr).ToString();
        }
    }
}

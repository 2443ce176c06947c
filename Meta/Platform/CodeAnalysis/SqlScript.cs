/*
 * Runs a SQL script file batch by batch. The path is chosen per database type, the text is split
 * at GO lines, and each batch is executed after {prefix} is replaced by the configured table
 * prefix.
 */
using System;
using System.Text;
using System.IO;
using Meta.Data;

namespace Meta.Platform.CodeAnalysis
{
    public class SqlScript
    {
        private string fileName;

        public SqlScript(string file)
        {
            // The path is a format pattern filled with the database type, so a pattern containing
            // {0} picks one script per database.
            fileName = string.Format(file, Meta.Data.DataHelper.GetDBType);
        }

        /// <summary>
        /// 执行指定的脚本文件
        /// </summary>        
        public void Execute()
        {
            if (!File.Exists(fileName))
            {
                // A missing script is treated as nothing to run and raises no error.
                return;
            }

            StreamReader _reader = null;
            try
            {
                _reader = new StreamReader(fileName);
                string _query = "";
                while ((_query = ReadNextSqlFromStream(_reader)) != null)
                {
                    // An exception from ExecuteSql stops the remaining batches; the finally block
                    // still closes the reader.
                    DataHelper.ExecuteSql(_query.Replace("{prefix}", DataHelper.Tableprefix));
                }
            }
            finally
            {
                if (_reader != null)
                {
                    _reader.Close();
                }
            }
        }

        /// <summary>
        /// 读取脚本的内容
        /// </summary>
        /// <param name="_reader"></param>
        /// <returns></returns>
        private static string ReadNextSqlFromStream(StreamReader _reader)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    string s = _reader.ReadLine();
                    if (s == null)
                    {
                        if (sb.Length > 0)
                        {
                            return sb.ToString();
                        }
                        else
                        {
                            return null;
                        }
                    }
                    // Only a line that is GO in any letter case, with nothing before it, ends a
                    // batch. Two GO lines in a row yield an empty batch, which is still executed.
                    if (s.TrimEnd().ToUpper() == "GO")
                    {
                        break;
                    }
                    sb.Append(s + Environment.NewLine);
                }
                return sb.ToString();
            }
            catch
            {
                // A read error returns null, which ends the loop in Execute as if the file had
                // ended.
                return null;
            }
        }
    }
}

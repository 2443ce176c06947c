/*
 * Scheduled task that regenerates the home page. Deserialize ignores its settings, and any
 * exception is logged and swallowed, so the task runner never sees a failure.
 */
using System;
using Meta.Tasking;
using Meta.Diagnostics;

namespace Meta.Contents
{
    /// <summary>
    /// 生成中文主页数据转储服务
    /// </summary>
    public class IndexGenerator : ITask
    {
        #region TaskObject 成员

        public void Deserialize(string comments)
        {
        }

        public void Execute(Task t)
        {
            try
            {
                GeneratHtml.GeneratIndexPage();
            }
            catch (Exception ex)
            {
                Log.WriteErrorX(ex.ToString());
            }
        }
        #endregion
    }
}

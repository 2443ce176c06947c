/*
 * Scheduled task that imports collect items and logs the start and end of the run and of each
 * item. Deserialize turns the task's comma-separated comment into item ids. Execute then goes
 * through every configured item, skips those whose id is not in that list, and imports the rest
 * one by one.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Tasking;
using Meta.Diagnostics;

namespace Meta.Plugin
{
    public class CollectTask : ITask
    {
        private string[] ids;

        #region ITask 成员
        public void Deserialize(string comments)
        {
            if (!string.IsNullOrEmpty(comments))
                ids = comments.Split(',');
            else
                ids = new string[0];
        }

        public void Execute(Meta.Tasking.Task t)
        {
            List<object> AllItems = CollectAccess.GetCollects();
            Log.WriteInfo("-------------------------------------------------------\r\ndatetime: " + DateTime.Now + "\r\n开始执行采集计划任务。\r\n\r\n-------------------------------------------------------\r\n");
            foreach (CollectItem c in AllItems)
            {
                // Filtering is skipped only while ids is null, which happens when Deserialize was
                // never called.
                if (ids != null)
                {
                    if (!StringHelper.InArray(c.Id.ToString(), ids, true)) continue;
                }
                ICollecter ic = null;
                // A negative ContentType picks MfCollecter, the same choice CollectAsyncTask
                // makes.
                if (c.ContentType < 0)
                {
                    ic = new MfCollecter(c);
                }
                else
                {
                    ic = new Collecter(c);
                }
                Log.WriteInfo("-------------------------------------------------------\r\ndatetime: " + DateTime.Now + "\r\n采集计划任务：" + c.Name + " 开始执行。\r\n\r\n-------------------------------------------------------\r\n");
                // Only the import is inside the try block. An exception while constructing the
                // collecter leaves Execute, and the remaining items are not run.
                try
                {
                    ic.Import();
                    Log.WriteInfo("-------------------------------------------------------\r\ndatetime: " + DateTime.Now + "\r\n采集计划任务：" + c.Name + " 已完成！ \r\n\r\n-------------------------------------------------------\r\n");
                }
                catch (Exception e)
                {
                    // A failed item is logged, and the loop continues with the next one.
                    Log.WriteErrorX(e.ToString());
                }
            }
            Log.WriteInfo("-------------------------------------------------------\r\ndatetime: " + DateTime.Now + "\r\n采集计划任务执行完毕。\r\n\r\n-------------------------------------------------------\r\n");

        }
        #endregion
    }
}

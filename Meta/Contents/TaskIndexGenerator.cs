/*
 * Background task that regenerates the home page through GeneratHtml. Progress() reports its
 * status text, and any exception is logged, not rethrown, before the completion text is set.
 */
using System;
using Meta.Tasking;

namespace Meta.Contents
{
    public class TaskIndexGenerator : IAsyncTask
    {
        private string progress = "";

        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            progress = "更新首页...";
            try
            {
                GeneratHtml.GeneratIndexPage();
            }
            catch (Exception ex)
            {
                Meta.Diagnostics.Log.WriteErrorX(ex.ToString());
            }
            progress = "更新首页任务已完成。";
        }
    }
}

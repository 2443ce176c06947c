/*
 * Runs as a scheduled task that refreshes content state. Deserialize fixes a list of content type
 * codes. Execute asks ContentStateManager whether the state has changed.
 */
using System;
using System.Collections.Generic;
using Meta.Tasking;
using Meta.Diagnostics;

namespace Meta.Contents
{
    public class AdminContentState : ITask
    {
        private string[] types;

        public void Deserialize(string comments)
        {
            // A non-empty task argument is split on commas, so "a,b" gives two codes. Otherwise
            // the code of every plugin item in ContentConfig is taken.
            if (!string.IsNullOrEmpty(comments))
            {
                types = comments.Split(',');
                return;
            }

            ContentConfig config = ContentConfig.GetConfig();

            List<string> list = new List<string>();
            foreach (PluginItem item in config.Items)
            {
                list.Add(item.Code);
            }

            types = list.ToArray();
        }

        //刷新缓存
        public void Execute(Task t)
        {
            try
            {
                // Refresh runs only when ChangeState reports true. Any exception from either call
                // is caught and dropped, so the task never fails outward.
                if (ContentStateManager.ChangeState())
                {
                    ContentStateManager.Refresh();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Runs the import of each collect item one after another as a background task, keeping a progress
 * string that Progress returns. Target subscribes to each collecter's Collected event, so the
 * progress text changes as pages are fetched. A failing item is logged, and the loop goes on to
 * the next item.
 */
using Meta.Tasking;
using System.Collections.Generic;
using Meta.Data;
using Meta.Contents;
using Meta.Diagnostics;
using System;

namespace Meta.Plugin
{
    public class CollectAsyncTask : IAsyncTask
    {
        private List<object> Collectlist;
        private string pro = "";

        public CollectAsyncTask(List<object> collects)
        {
            Collectlist = collects;
        }

        public CollectAsyncTask()
        {
            // With no list given, every configured collect item is processed.
            Collectlist = CollectAccess.GetCollects();
        }

        public string Progress()
        {
            return pro;
        }

        public void Target()
        {
            foreach (CollectItem c in Collectlist)
            {
                pro = "正在采集:" + c.Name;
                try
                {
                    ICollecter ic = null;
                    // A negative ContentType selects MfCollecter; any other value uses Collecter.
                    if (c.ContentType < 0)
                    {
                        ic = new MfCollecter(c);
                    }
                    else
                    {
                        ic = new Collecter(c);
                    }
                    ic.Collected += OnCollected;
                    ic.Import();
                }
                catch (Exception x)
                {
                    Log.WriteError(x.ToString());
                }
            }
        }

        private void OnCollected(object sender, EventArgs e)
        {
            ICollecter ic = (ICollecter)sender;
            // This overwrites the item-level text set in Target with the collecter's name and
            // current source.
            pro = ic.CollectName + " : " + ic.CurrentSrc;
        }
    }
}

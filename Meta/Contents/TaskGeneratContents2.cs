/*
 * Writes static HTML pages for the contents of a list of channels in the start-to-end date range,
 * using ThreadPool work items instead of child tasks. Target reads each channel in pages of 20 and
 * queues one work item per content item. Each queued ContentId goes into a shared list, and
 * GeneratContent removes it when done. After all channels, Target waits for the list to empty
 * before reporting completion. Unlike TaskGeneratContents it has no OnlyIndex branch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Meta.Diagnostics;
using Meta.Tasking;
using Meta.Data;

namespace Meta.Contents
{
    public class TaskGeneratContents2 : IAsyncTask
    {
        private List<Channel> channels;
        private int topcount;
        private DateTime start;
        private DateTime end;
        private string progress = "";
        /// <summary>
        /// ContentIds queued but not yet finished. It is written by Target and by the pool threads,
        /// under a lock on the list itself.
        /// </summary>
        private List<Guid> queue;
        public TaskGeneratContents2(List<Channel> cns, int top, DateTime st, DateTime en)
        {
            channels = cns;
            topcount = top;
            start = st;
            end = en;

            queue = new List<Guid>();
            // Changes the maximum worker thread count of the whole process's thread pool, not just
            // this task; 10 is the completion-port maximum.
            ThreadPool.SetMaxThreads(SiteConfig.GetConfig().WorkerThreads, 10);
        }

        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            foreach (Channel cn in channels)
            {
                // cn is dereferenced only after the null check.
                if (cn != null)
                {
                    progress = "生成栏目" + cn.ChannelName + "页面...";
                    if (cn.ContentType < 0)
                    {
                        Log.WriteError(DateTime.Now + " 生成栏目[" + cn.ChannelName + "] 内容时,无法识别内容类型,被忽略!");
                    }
                    else
                    {
                        // pageSize is reused as the DivRem remainder. For example, a top of 45
                        // gives count 2 with remainder 5, so the last page keeps 5 items. This makes
                        // the last page use only the remainder.
                        int pageSize = 20;
                        // With no limit, 1000000 gives 50000 pages with no remainder. The loop
                        // still stops at the first short page.
                        int total = topcount < 1 ? 1000000 : topcount;
                        int count = Math.DivRem(total, pageSize, out pageSize);
                        if (pageSize > 0)
                        {
                            count++;
                        }
                        try
                        {
                            for (int i = 0; i < count; i++)
                            {
                                int s = 20;
                                if (i == count - 1 && pageSize > 0)
                                {
                                    s = pageSize;
                                }
                                // Page i+1 with size 20, of which only the first s items are used.
                                ObjectSet os = Accessor.GetContents(ContentConfig.GetCode(cn.ContentType), -1, cn.ChannelId, "", start, end, i + 1, 20, new SortOrder());
                                int n = 0;
                                foreach (Content item in os.List)
                                {
                                    // n is compared before it is increased, so exactly s items are
                                    // queued and the rest of the page is skipped.
                                    if (n++ >= s)
                                    {
                                        break;
                                    }
                                    try
                                    {
                                        var cnt = item.Channel;
                                        int a;
                                        int b;
                                        // GetMaxThreads reports the pool's configured maximum in
                                        // a. The loop sleeps one second at a time while that
                                        // maximum is below 1.
                                        ThreadPool.GetMaxThreads(out a, out b);
                                        while (a < 1)
                                        {
                                            Thread.Sleep(1000);
                                            ThreadPool.GetMaxThreads(out a, out b);
                                        }
                                        // The id is added before the work item is queued, so the
                                        // final wait cannot see an empty list while this item is
                                        // still pending.
                                        lock (queue)
                                        {
                                            queue.Add(item.ContentId);
                                        }
                                        // The content object is passed as the callback state and
                                        // cast back in GeneratContent.
                                        ThreadPool.QueueUserWorkItem(new WaitCallback(GeneratContent), item);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.WriteError(DateTime.Now + " 生成[" + cn.ChannelName + "-" + item.Subject + "] 时," + ex.ToString());
                                    }
                                }
                                // A page with fewer than s items ends this channel.
                                if (os.List.Count < s)
                                {
                                    break;
                                }
                            }

                        }
                        catch (ThreadAbortException)
                        {
                            // Cancels the abort, so the next channel and the final wait still run.
                            Thread.ResetAbort();
                        }
                        catch (Exception ex)
                        {
                            Log.WriteError(DateTime.Now + " 生成栏目[" + cn.ChannelName + "] 内容时," + ex.ToString());
                        }
                    }
                }
            }

            // Polls once a second until every queued id has been removed by GeneratContent. The
            // list can hold duplicate ids, and each Remove takes away one of them, so the counts
            // balance.
            while (queue.Count > 0)
            {
                Thread.Sleep(1000);
            }
            progress = "内容生任务已完成";
        }

        /// <summary>
        /// Runs on a pool thread. The finally block removes the id even when rendering fails, so
        /// Target's wait can end. The outer catch keeps any exception from escaping the pool
        /// thread.
        /// </summary>
        public void GeneratContent(object stateInfo)
        {
            try
            {
                Content item = stateInfo as Content;
                try
                {
                    // Several pool threads write progress, so it shows whichever item wrote last.
                    progress = "生成" + item.Channel.ChannelName + "-" + item.Subject + "[" + item.Dateline.ToString("d") + "]";
                    GeneratHtml.GeneratContent(item, item.Channel, false);
                }
                catch (Exception ex)
                {
                    Log.WriteError(DateTime.Now + " 生成[" + item.Channel.ChannelName + "-" + item.Subject + "] 时," + ex.ToString());
                }
                finally
                {
                    lock (queue)
                    {
                        queue.Remove(item.ContentId);
                    }
                }
            }
            catch { }
        }
    }
}

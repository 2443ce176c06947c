/*
 * An async task that writes static HTML pages for the contents of a list of channels, limited to
 * the start-to-end date range. A channel with a negative ContentType is logged and skipped. An
 * OnlyIndex channel renders only the content of its single page. Any other channel is read in
 * pages of 10. A page is handed to a TaskChildGeneratContents while AsyncTaskRuntime has free
 * worker slots; otherwise it is rendered here. Progress() returns the latest status text, which
 * Target updates as it goes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Meta.Diagnostics;
using Meta.Tasking;
using Meta.Data;

namespace Meta.Contents
{
    public class TaskGeneratContents : IAsyncTask
    {
        private List<Channel> channels;
        private int topcount;
        private DateTime start;
        private DateTime end;
        private string progress = "";

        public TaskGeneratContents(List<Channel> cns, int top, DateTime st, DateTime en)
        {
            channels = cns;
            topcount = top;
            start = st;
            end = en;
        }

        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            // Caps how many tasks AsyncTaskRuntime may run before pages are rendered inline here.
            int workerThreads = SiteConfig.GetConfig().WorkerThreads;
            foreach (Channel cn in channels)
            {
                if (cn != null)
                {
                    progress = "生成栏目" + cn.ChannelName + "页面...";
                    if (cn.ContentType < 0)
                    {
                        Log.WriteError(DateTime.Now + " 生成栏目[" + cn.ChannelName + "] 内容时,无法识别内容类型,被忽略!");
                    }
                    else if (cn.OnlyIndex)
                    {
                        Sidepage page = cn.GetPage();
                        // Renders nothing when the channel has no page or the page has no content.
                        Content content = page == null ? null : page.GetContent();
                        if (content != null)
                            GeneratHtml.GeneratContent(content, cn);
                    }
                    else
                    {
                        // topcount below 1 means no limit and becomes 1000000. topcount 25 gives
                        // count 2 with remainder 5, raised to 3 pages, and the third page renders
                        // only its first 5 items.
                        int total = topcount < 1 ? 1000000 : topcount;
                        int remainder;
                        int count = Math.DivRem(total, 10, out remainder);
                        if (remainder > 0)
                        {
                            count++;
                        }
                        // Without Thread.ResetAbort, a ThreadAbortException caught below is raised
                        // again at the end of its catch block, so an aborted run stops here.
                        try
                        {
                            for (int i = 0; i < count; i++)
                            {
                                int s = 10;
                                if (i == count - 1 && remainder > 0)
                                {
                                    s = remainder;
                                }
                                // Always asks for page i+1 with 10 items. s only limits how many
                                // of them are rendered.
                                ObjectSet os = Accessor.GetContents(ContentConfig.GetCode(cn.ContentType), -1, cn.ChannelId, "", start, end, i + 1, 10, new SortOrder());
                                // The last page is never handed off, so the remainder limit and
                                // the short-page stop below always apply to it.
                                if (AsyncTaskRuntime.Instance().CurrentTasks.Count < workerThreads && i < count - 1)
                                {
                                    AsyncTaskRuntime.Instance().RegistTask(new TaskChildGeneratContents(os.List), "更新面页");
                                }
                                else
                                {
                                    // Math.Min keeps GetRange in bounds when the page holds fewer
                                    // than s items.
                                    foreach (Content item in os.List.GetRange(0, Math.Min(s, os.List.Count)))
                                    {
                                        try
                                        {
                                            Channel channel = item.Channel;
                                            // Uses the item's own channel for the status text and
                                            // the render.
                                            progress = "生成" + channel.ChannelName + "-" + item.Subject + "[" + item.Dateline.ToString("d") + "]";
                                            GeneratHtml.GeneratContent(item, channel, false);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed item is logged and the next one goes on.
                                            Log.WriteError(DateTime.Now + " 生成[" + cn.ChannelName + "-" + item.Subject + "] 时," + ex.ToString());
                                        }
                                    }
                                    // A short page means there is no more content in range, so the
                                    // channel's loop stops early. For example, 7 items when s is
                                    // 10 ends it.
                                    if (os.List.Count < s)
                                    {
                                        os.Dispose();
                                        os = null;
                                        break;
                                    }
                                    os.Dispose();
                                    os = null;
                                }
                            }
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception ex)
                        {
                            // An error outside the per-item handler ends this channel's loop and
                            // is logged; the next channel still runs.
                            Log.WriteError(DateTime.Now + " 生成栏目[" + cn.ChannelName + "] 内容时," + ex.ToString());
                        }
                    }
                }
            }
            // Releases the channel list once every channel has been processed.
            channels = null;
            progress = "内容生任务已完成";
        }
    }
}

/*
 * Async task that rebuilds the whole static site in four passes: the content pages of every
 * channel, each channel page, the theme's static template pages, and then the index page. Progress
 * holds the name of the current item for callers polling Progress. A failure on a single item is
 * logged and the loop goes on; any other exception ends the task with a log entry naming the last
 * progress text.
 */
using Meta.Tasking;
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Portal.Channels;
using FendeVo.Configuration;
using Meta.Diagnostics;
using FendeVo;

namespace FendeVo
{
    public class TaskBuildSite : IAsyncTask
    {

        #region IAsyncTask 接口成员

        string progress = "";
        /// <summary>
        /// Set at the start of Target so the final log line can report the elapsed time.
        /// </summary>
        DateTime start;
        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            try
            {
                start = DateTime.Now;
                // GetChannels(-1) feeds the content pass and GetChannels() feeds the channel-page
                // pass; they are two separate lookups.
                List<Channel> channels = ChannelManager.GetChannels(-1);
                progress = "开始生成全站内容";
                foreach (Channel c in channels)
                {
                    if (c != null)
                    {
                        if (c.ContentType < 0)
                        {
                            Log.WriteError(DateTime.Now + " 全站生成在[" + c.ChannelName + "]栏目下内容时,无法识别内容类型,被忽略!");
                            continue;
                        }
                        // Only the first page of BuildPageSize items per channel is built here.
                        Meta.Web.Common.ObjectSet os = Contents.GetContents(ContentConfiguration.GetCode(c.ContentType), c.ChannelId, -1, 1, SiteConfig.Instance().BuildPageSize, new Meta.Web.Common.SortOrder());
                        foreach (Content content in os.List)
                        {
                            Channel channel = ChannelManager.GetChannel(content.ChannelId);
                            progress = channel.ChannelName + "-" + content.Subject;
                            try
                            {
                                BuildHtml.BuildContent(content, channel);
                            }
                            catch (Exception ex)
                            {
                                Log.WriteError(DateTime.Now + "  全站生成 " + progress + "时发生错误\r\n" + ex.ToString());
                            }
                        }
                    }
                }

                channels = ChannelManager.GetChannels();
                foreach (Channel c in channels)
                {
                    if (c != null)
                    {
                        try
                        {
                            c.BuildChannelPage();
                        }
                        catch (Exception ex)
                        {
                            Log.WriteError(DateTime.Now + "  全站生成 " + c.ChannelName + "时发生错误\r\n" + ex.ToString());
                        }
                    }
                    progress = c.ChannelName;
                }
                // The theme comes from the "templatetheme" setting, and only its pages flagged
                // IsStaticPage are built.
                int theme = GeneralConfig.GetIntFromSettings("templatetheme");
                List<TemplatePage> pgs = Templates.GetTemplatePages(theme, -1);
                foreach (TemplatePage tp in pgs)
                {
                    if (tp.IsStaticPage)
                    {
                        progress = tp.Name;
                        try
                        {
                            BuildHtml.BuildStaticPage(tp);
                        }
                        catch (Exception ex)
                        {
                            Log.WriteError(DateTime.Now + "  全站生成 " + progress + "时发生错误\r\n" + ex.ToString());
                        }
                    }
                }
                progress = "更新首页;";
                // Sits outside any per-item try, so a failure here ends the task through the outer
                // catch and the completion line is not logged.
                BuildHtml.BuildIndexPage();
                progress = "全站生成任务结束;";
                TimeSpan st = DateTime.Now - start;
                // The elapsed time is also written through Log.WriteError. Only hours, minutes and
                // seconds are shown, so whole days are dropped for runs longer than 24 hours.
                Log.WriteError(DateTime.Now + "  全站生成 " + progress + "任务完成,用时" + st.Hours + "时" + st.Minutes + "分" + st.Seconds + "秒!");
            }
            catch (Exception ex)
            {
                Log.WriteError(DateTime.Now + " 全站生成在" + progress + "发生错误,任务被终止:\r\n" + ex.ToString());
            }
        }

        #endregion
    }
}

/*
 * Scheduled task that regenerates the whole static site in four passes: content pages per channel,
 * channel pages, the theme's static template pages, and finally the home page. A failure on a
 * single item is logged and skipped. Any error outside those inner handlers, including one from
 * the home page build, ends the run and is logged by the outer catch. The task takes no settings,
 * and Deserialize ignores its input.
 */
using Meta.Tasking;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Diagnostics;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Web.Common;

namespace FendeVo
{
    public class BuildSite : ITask
    {
        #region ITask 成员

        public void Deserialize(string comments)
        {
            
        }

        public void Execute(Task t)
        {
            try
            {
                List<Channel> channels = Meta.Portal.Channels.ChannelManager.GetChannels(-1);
                Log.WriteInfo(DateTime.Now.ToString() + "开始生成全站内容");
                foreach (Channel channel in channels)
                {
                    if (channel != null)
                    {
                        // A negative ContentType is treated as unrecognized, so that channel's
                        // contents are skipped with an error log instead of being passed to the
                        // configuration lookup.
                        if (channel.ContentType < 0)
                        {
                            Log.WriteError(DateTime.Now + " 执行计划任务整站生成在[" + channel.ChannelName + "]栏目下内容时,无法识别内容类型,被忽略!");
                            continue;
                        }
                        // Fetches a single batch of at most SiteConfig.BuildPageSize items (20 by
                        // default) for the channel; the count logged after the loop is the size of
                        // this batch.
                        ObjectSet set = Contents.GetContents(Configuration.ContentConfiguration.GetCode(channel.ContentType), channel.ChannelId, -1, 1, SiteConfig.Instance().BuildPageSize, new SortOrder());
                        foreach (Content content in set.List)
                        {
                            // Each content's channel is looked up from its own ChannelId and
                            // handed to BuildContent, rather than reusing the loop's channel.
                            Channel tempChannel = ChannelManager.GetChannel(content.ChannelId);
                            try
                            {
                                BuildHtml.BuildContent(content, tempChannel);
                            }
                            catch (Exception ex)
                            {
                                // Catching per item keeps one broken content from stopping the
                                // rest of the channel and the later passes.
                                Log.WriteError(DateTime.Now + "  执行计划任务整站生成 " + content.Subject + "时发生错误\r\n" + ex.ToString());
                            }
                        }
                        Log.WriteInfo(DateTime.Now.ToString() + "已生成内容-" + channel.ChannelName + set.List.Count + "页;");

                    }
                }

                channels = ChannelManager.GetChannels();
                foreach (Channel channel in channels)
                {
                    if (channel != null)
                    {
                        try
                        {
                            channel.BuildChannelPage();
                        }
                        catch (Exception ex)
                        {
                            Log.WriteError(DateTime.Now + "   执行计划任务整站生成 " + channel.ChannelName + "时发生错误\r\n" + ex.ToString());
                        }
                        Log.WriteInfo(DateTime.Now + "已生成栏目:" + channel.ChannelName);
                    }
                }
                // The theme id comes from the "templatetheme" general setting rather than from
                // SiteConfig.TemplateTheme, and -1 is passed as the sort id to
                // Templates.GetTemplatePages.
                int themeId = GeneralConfig.GetIntFromSettings("templatetheme");
                List<TemplatePage> pages = Templates.GetTemplatePages(themeId, -1);
                foreach (TemplatePage page in pages)
                {
                    // Only pages with a StaticPage name are built, but the count logged afterwards
                    // includes every page returned.
                    if (page.IsStaticPage)
                    {
                        try
                        {
                            BuildHtml.BuildStaticPage(page);
                        }
                        catch (Exception ex)
                        {
                            Log.WriteError(DateTime.Now + "  执行计划任务整站生成 " + page.Name + "时发生错误\r\n" + ex.ToString());
                        }
                    }
                }
                Log.WriteInfo(DateTime.Now.ToString() + "已生成公共页" + pages.Count + "页;");



                // The home page is built last and outside any inner try, so an error here goes to
                // the outer catch.
                BuildHtml.BuildIndexPage();
                Log.WriteInfo(DateTime.Now.ToString() + "已生成首页,全站生成任务结束;");
            }
            catch (Exception ex)
            {
                Log.WriteError(DateTime.Now + "\r\n" + ex.ToString());
            }
        }

        #endregion
    }
}

/*
 * Regenerates the whole static site as an asynchronous task. It builds content pages for every
 * channel, then channel pages, then the static template pages of the current theme, and finally
 * the index page. The progress field is updated before each step so that Progress can report the
 * current item. A failing item is logged and skipped, but an error outside those per-item handlers
 * stops the task and logs the step named in progress.
 */
using System;
using System.Collections.Generic;
using Meta.Tasking;

using Meta.Diagnostics;

namespace Meta.Contents
{
    /// <summary>
    /// 生成全站任务
    /// </summary>
    public class TaskBuildSite:IAsyncTask
    {

        private string progress = "" ;
        /// <summary>
        /// Set when Target starts and used only to compute the duration in the completion log.
        /// </summary>
        private DateTime start;

        #region IAsyncTask 成员

         public string Progress()
        {
            return progress;
        }

         public void Target()
         {
             try
             {
                 start = DateTime.Now;
                 List<Channel> channels = Channels.GetChannels(-1);
                 progress = "开始生成全站内容";
                 foreach (var channel in channels)
                     if (channel != null)
                     {
                         // Channels with a negative content type are logged and skipped instead of
                         // being passed to ContentConfig.GetCode.
                         if (channel.ContentType < 0)
                         {
                             Log.WriteError(DateTime.Now + " 全站生成在[" + channel.ChannelName + "]栏目下内容时,无法识别内容类型,被忽略!");
                             continue;
                         }
                         // Only the list returned by this one call is generated for the channel;
                         // no further pages are fetched here.
                         var Contents = Accessor.GetContents(ContentConfig.GetCode(channel.ContentType), channel.ChannelId, -1, 1, SiteConfig.GetConfig().BuildPageSize, new Data.SortOrder());
                         foreach (Content content in Contents.List)
                         {
                             // The channel is looked up again from each content's own ChannelId,
                             // and its name is used in progress and in error logs.
                             var chan = Channels.GetChannel(content.ChannelId);
                             progress = chan.ChannelName + "-" + content.Subject;
                             try
                             {
                                 GeneratHtml.GeneratContent(content, chan);
                             }
                             catch (Exception ex)
                             {
                                 Log.WriteError(DateTime.Now + "  全站生成 " + progress + "时发生错误\r\n" + ex.ToString());
                             }
                         }
                     }
                 // The second pass uses the parameterless GetChannels call and builds each
                 // channel's own page.
                 channels = Channels.GetChannels();
                 foreach (var channel in channels)
                 {
                     if (channel != null)
                     {
                         try
                         {
                             GeneratHtml.GeneratChannelPage(channel);
                         }
                         catch (Exception ex)
                         {
                             Log.WriteError(DateTime.Now + "  全站生成 " + channel.ChannelName + "时发生错误\r\n" + ex.ToString());
                         }
                         progress = channel.ChannelName;
                     }
                 }

                 int themid = SiteConfig.GetConfig().TemplateTheme;
                 List<TemplatePage> pages = Templates.GetTemplatePages(themid, true);
                 foreach (TemplatePage page in pages)
                 {
                     // Only pages flagged IsStaticPage are generated; the others are passed over
                     // silently.
                     if (page.IsStaticPage)
                     {
                         progress = page.Name;
                         try
                         {
                             GeneratHtml.GeneratStaticPage(page);
                         }
                         catch (Exception ex)
                         {
                             Log.WriteError(DateTime.Now + "  全站生成 " + progress + "时发生错误\r\n" + ex.ToString());
                         }
                     }
                 }

                 progress = "更新首页;";
                 GeneratHtml.GeneratIndexPage();
                 progress = "全站生成任务结束;";
                 // Only hours, minutes and seconds are logged, so 3725 seconds prints 1时2分5秒 and
                 // whole days are not shown.
                 TimeSpan ts = DateTime.Now - start;

                 Log.WriteError(DateTime.Now + "  全站生成 " + progress + "任务完成,用时" + ts.Hours + "时" + ts.Minutes + "分" + ts.Seconds + "秒!");
             }
             catch (Exception ex)
             {
                 Log.WriteError(DateTime.Now + " 全站生成在" +progress+ "发生错误,任务被终止:\r\n" + ex.ToString());
             }

         }

    #endregion
    }
}

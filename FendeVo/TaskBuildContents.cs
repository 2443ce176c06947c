/*
 * Async task that regenerates the HTML pages for one channel's contents, updating the progress
 * string as it goes so callers can poll it.
 */
using Meta.Tasking;
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using FendeVo.Configuration;
using FendeVo;
using Meta.Diagnostics;

namespace FendeVo
{
    public class TaskBuildContents:IAsyncTask
    {

        int id = -1;
        int pageIndex = 1;

        public TaskBuildContents(int channelId,int p)
        {
            id = channelId;
            pageIndex = p;
        }

        #region IAsyncTask 成员
        string progress = "";
        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            Channel c = ChannelManager.GetChannel(id);
            if (c != null)
            {
                progress = "生成栏目" + c.ChannelName + "页面...";
                // Channels with a negative ContentType are logged and skipped, and nothing is
                // built for them.
                if (c.ContentType < 0)
                {
                    Log.WriteError(DateTime.Now + " 生成栏目[" + c.ChannelName + "] 内容时,无法识别内容类型,被忽略!");
                    return;
                }
                // A positive page index limits the run to BuildPageSize items. Zero or less uses
                // 1000000 as the page size, so in practice every item is fetched at once. Page 1
                // is requested either way.
                int ps = pageIndex > 0 ? SiteConfig.Instance().BuildPageSize : 1000000;
                Meta.Web.Common.ObjectSet os = Contents.GetContents(ContentConfiguration.GetCode(c.ContentType), c.ChannelId, -1, 1, ps, new Meta.Web.Common.SortOrder());
                foreach (Content content in os.List)
                {
                    // The channel is looked up from the content's own ChannelId rather than
                    // reusing c.
                    Channel channel = ChannelManager.GetChannel(content.ChannelId);
                    progress = "生成" + channel.ChannelName + "-" + content.Subject + "...";
                    BuildHtml.BuildContent(content, channel, false);
                }
            }
            progress = "任务已完成";
        }

        #endregion
    }
}

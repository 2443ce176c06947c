/*
 * A background task that regenerates the static page of each given content. When asked, it then
 * rebuilds each affected channel's page once. Progress returns the latest status text that Target
 * has set while running.
 */
#region Using
using Meta.Tasking;
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
#endregion

namespace FendeVo
{
    public class TaskAllowContents:IAsyncTask
    {
        List<Content> _contents;
        bool _buildList;
        private string progress = "";        

        public TaskAllowContents(List<Content> contents, bool buildList)
        {
            _contents = contents;
            _buildList = buildList;
        }

        #region IAsyncTask 成员

        public string Progress()
        {
            return progress;
        }

        public void Target()
        {    
            List<Channel> channelToBuild = new List<Channel>();
            Channel channel;
            // Channels are collected once by ChannelId: three contents in channels 2, 2 and 5 give
            // two channel page builds.
            foreach (Content c in _contents)
            {
                channel = ChannelManager.GetChannel(c.ChannelId);
                if (!InList(channelToBuild, channel))
                {
                    channelToBuild.Add(channel);
                }
                progress = "生成" + channel.ChannelName + "-" + c.Subject + "...";
                BuildHtml.BuildContent(c, channel, true);

            }
            if (_buildList)
            {
                progress = "生成相关列表...";
                foreach (Channel cn in channelToBuild)
                {
                    cn.BuildChannelPage();
                }
            }
            // The final status is set only after all work ends; an exception leaves the last
            // in-progress text.
            progress = "任务已完成";
        }

        private bool InList(List<Channel> list, Channel cn)
        {
            foreach (Channel c in list)
            {
                if (c.ChannelId == cn.ChannelId)
                    return true;
            }
            return false;
        }

        #endregion

    }
}

/*
 * Scheduled task that rebuilds channel list pages. Deserialize turns the task's comment string
 * into channel ids, and Execute builds the page for each id that still maps to a channel, so
 * Execute relies on Deserialize having run first.
 */
using Meta.Tasking;
using System;
using Meta.Web;
using Meta;
using Meta.Diagnostics;
using Meta.Portal.Channels;
using System.Collections.Generic;
using Meta.Web.Common;

namespace FendeVo
{
    /// <summary>
    /// 栏目列表首页静态页任务
    /// </summary>
    public class BuildCnIndex : ITask 
    {
        int[] channelIds;

        /// <summary>
        /// 栏目可用于
        /// </summary>
        public int[] ChannelIds
        {
            get { return channelIds; }
        }

        #region ITask 成员
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="comments"></param>
        public void Deserialize(string comments)
        {
            // A null or empty comment gives an empty id list, so Execute then does nothing.
            if (string.IsNullOrEmpty(comments))
            {
                channelIds = new int[0];
                return;
            }

            List<int> temp = new List<int>();
            // The whole string is converted with -2 as the fallback, so only a comment that
            // converts to -1 selects every channel; a list such as "3,7" goes on to the split
            // below.
            if (Utils.ToInt(comments, -2) == -1)
            {
                List<Channel> channels = ChannelManager.GetChannels();
                foreach (Channel channel in channels)
                {
                    temp.Add(channel.ChannelId);
                }
                channelIds = temp.ToArray();
                return;
            }
            foreach (string id in comments.Split(new char[] { ',' }))
            {
                // Entries below zero are dropped, so "3,-5,7" gives the ids 3 and 7.
                int cid = Utils.ToInt(id);
                if (cid > -1)
                    temp.Add(cid);
            }

            channelIds = temp.ToArray();

        }

        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="t"></param>
        public void Execute(Task t)
        {
            foreach (int channelId in this.channelIds)
            {
                Channel channel = ChannelManager.GetChannel(channelId);
                // Ids whose channel no longer exists are skipped rather than failing the run.
                if (channel != null)
                {
                    channel.BuildChannelPage();
                }
            }
        }

        #endregion
    }
}

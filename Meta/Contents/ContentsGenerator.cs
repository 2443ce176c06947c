/*
 * Scheduled task that regenerates static HTML for the contents of chosen channels. Deserialize
 * turns the task's comment text into the list of channel ids, and Execute needs that list to have
 * been set first. Execute then walks each channel, loads its first page of contents and passes
 * every item to GeneratHtml.GeneratContent. Failures are logged at item, channel and task level
 * instead of being thrown.
 */
using System;
using Meta.Data;
using System.Collections.Generic;
using Meta.Diagnostics;
using Meta.Tasking;

namespace Meta.Contents
{
    /// <summary>
    /// 生成器
    /// </summary>
    public class ContentsGenerator:ITask
    {
        private int[] channelIds;
        /// <summary>
        /// 栏目列表
        /// </summary>
        public int[] ChannelIds
        {
            get { return channelIds; }
        }

        #region ITask 成员

        public void Deserialize(string comments)
        {
            // Empty comment text means no channels, not all channels.
            if (string.IsNullOrEmpty(comments))
            {
                channelIds  =new int[0];
                return;
            }
            List<int> cid= new List<int>();
            // Text read as -1 selects every channel; any other text is treated as a
            // comma-separated id list.
            if (TypeParse.ToInt(comments, -2)==-1)
            {
                List<Channel> channels = Channels.GetChannels();
                foreach (Channel item in channels)
                {
                    cid.Add(item.ChannelId);
                }
                channelIds = cid.ToArray();
            }
            else
            {
                string[] ss = comments.Split(new char[] { ',' });
                foreach (string s in ss)
                {
                    int tempId = TypeParse.ToInt(s);
                    // Negative ids are dropped, so "3,-4,5" gives [3, 5].
                    if(tempId>-1)
                        cid.Add(tempId);
                }
                channelIds = cid.ToArray();
            }
        }

        public void Execute(Task t)
        {
            try
            {
                foreach (int ch in channelIds)
                {
                    Channel channel = Channels.GetChannel(ch);
                    if (channel == null)
                        continue;
                    // Channels with a negative ContentType are logged and skipped before
                    // ContentConfig.GetCode is reached.
                    if (channel.ContentType < 0)
                    {
                        Log.WriteError(DateTime.Now + " 计划任务生成[" + channel.ChannelName + "]栏目下内容时,无法识别内容类型,被忽略!");
                        continue;
                    }
                    try
                    {
                        // Only the first page of results, BuildPageSize items in default sort
                        // order, is regenerated for each channel per run.
                        ObjectSet os = Accessor.GetContents(ContentConfig.GetCode(channel.ContentType), channel.ChannelId, -1, 1, SiteConfig.GetConfig().BuildPageSize, new SortOrder());
                        foreach (Content item in os.List)
                        {
                            try
                            {
                                // Looks up the item's own channel by its ChannelId rather than
                                // reusing the loop's channel.
                                Channel c = Channels.GetChannel(item.ChannelId);
                                GeneratHtml.GeneratContent(item, c, true);
                            }
                            catch (Exception err)
                            {
                                Log.WriteError(DateTime.Now + "  计划任务生成 " + item.Subject + "时发生错误\r\n" + err.ToString());
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        Log.WriteError(DateTime.Now + " 计划任务生成[" + channel.ChannelName + "]时发生错误\r\n" + err.ToString());                       
                    }
                }
            }
            catch (Exception err)
            {
                Log.WriteError(DateTime.Now + "\r\n"+err.ToString());
            }
        }

        #endregion
    }
}

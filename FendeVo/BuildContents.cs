/*
 * Runs as a scheduled task that rebuilds the HTML pages of the contents in chosen channels.
 * Deserialize turns the task's comment text into the channelIds array, and Execute reads that
 * array, so Deserialize has to run first. For each channel, Execute fetches its contents and
 * passes each item to BuildHtml.BuildContent.
 */
using Meta.Tasking;
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Diagnostics;
using FendeVo;
using FendeVo.Configuration;
using Meta.Web.Common;
using Meta.Portal.Channels;

namespace FendeVo
{
    public class BuildContents:ITask 
    {
        public int[] ChannelIds
        {get{return channelIds ; }}
        int[]  channelIds = null;

        /// <summary>
        /// Empty or null text yields an empty array, so Execute then does nothing.
        /// </summary>
        public void Deserialize(string comments)
        {
            if (string.IsNullOrEmpty(comments))
            {
                channelIds = new int[0];
                return;
            }
           List<int> ids = new List <int >();
            
            // Text that converts to -1 selects every channel ChannelManager returns; -2 is passed
            // as the fallback so it differs from the -1 marker.
            if (Utils.ToInt(comments, -2) == -1)
            {
                List<Channel> channels = ChannelManager.GetChannels();
                foreach (Channel c in channels)
                {
                    ids.Add(c.ChannelId);
                }
                channelIds = ids.ToArray();
                return;
            }

               

            // Otherwise the text is a comma-separated id list, for example "3,5" gives {3,5}; only
            // values above -1 are kept.
            foreach (string id in comments.Split(','))
            {

                int vid = Utils.ToInt(id);
                if (vid > -1)
                {
                    ids.Add(vid);
                }
            }
            channelIds = ids.ToArray();
          
            
        }

        public void Execute(Meta.Tasking.Task t)
        {
            try
            {
                foreach (int vid in channelIds)
                {
                    Channel dc = ChannelManager.GetChannel(vid);
                                      
                    if (dc != null)
                    {
                        // Channels with a negative ContentType are logged and skipped before
                        // ContentConfiguration.GetCode is called for them.
                        if(dc.ContentType<0)
                        {
                            Log.WriteError(DateTime.Now + " 计划任务生成[" + dc.ChannelName + "]栏目下内容时,无法识别内容类型,被忽略!");
                            continue;
                        }

                        // The site's BuildPageSize setting sets how many contents are requested
                        // for each channel.
                        ObjectSet objs = Contents.GetContents(ContentConfiguration.GetCode(dc.ContentType), dc.ChannelId, -1, 1, SiteConfig.Instance().BuildPageSize, new SortOrder ());
                        foreach (Content c in objs.List)
                        {
                            // Each item's channel is looked up again from the item's own ChannelId
                            // before its HTML is built.
                            Channel channel = ChannelManager.GetChannel(c.ChannelId);
                            BuildHtml.BuildContent(c, channel, true);
                        }
     
                     
                    }

                }
            }
            catch (Exception err)
            {
                // One try covers the whole loop, so an exception is logged and the remaining
                // channels are not processed.
                Log.WriteError(DateTime.Now + "\r\n" + err.ToString());
            }
        }
    }
}

/*
 * Regenerates static HTML for a chosen set of channels as a task. Deserialize turns the task
 * argument into channel ids. Execute walks those ids and, through GeneratHtml, renders either one
 * page's content or the whole channel page.
 */
using System;
using Meta.Data;
using Meta.Tasking;
using System.Collections.Generic;
using Meta.Diagnostics;

namespace Meta.Contents
{
    public class CnIndexGenerator : ITask
    {
        //栏目ID
        private int[] channelIds;
        /// <summary>
        /// Execute needs Deserialize to have run first, since channelIds stays null until then.
        /// </summary>
        public int[] ChannelIds
        {
            get { return channelIds; }
        }

        public void Deserialize(string comments)
        {
            // An empty argument yields an empty id list, so Execute then does nothing.
            if (string.IsNullOrEmpty(comments))
            {
                channelIds = new int[] { };
                return;
            }

            List<int> list = new List<int>();
            List<Channel> channels;
            //-1全部
            if (TypeParse.ToInt(comments, -2) == -1)
            {
                // An argument parsing to -1 selects every channel Channels returns.
                channels = Channels.GetChannels();
                foreach (Channel channel in channels)
                {
                    list.Add(channel.ChannelId);
                }

                channelIds = list.ToArray();

                return;
            }

            // Otherwise the argument is a comma list, and entries that parse below 0 are dropped,
            // e.g. "3,-5,7" keeps 3 and 7.
            string[] cids = comments.Split(',');
            int cid;
            foreach (string id in cids)
            {
                cid = TypeParse.ToInt(id);
                if (cid > -1)
                {
                    list.Add(cid);
                }
            }
            channelIds = list.ToArray();
        }

        public void Execute(Task t)
        {
            Channel channel;
            bool singleGen;
            foreach (int channelId in channelIds)
            {
                channel = Channels.GetChannel(channelId);
                if (channel != null)
                {
                    singleGen = false;
                    // The exact-type test excludes subclasses of Channel, so only plain channels
                    // can take the single-page path.
                    if (channel.GetType() == typeof(Channel))
                    {
                        Channel cnnl = channel;
                        // A plain channel with OnlyIndex set and a page id of 0 or more is
                        // rendered from its page's content. Every other channel found gets its
                        // channel page regenerated, and ids with no channel are skipped.
                        if (cnnl.OnlyIndex &&
                            cnnl.PageId > -1)
                        {
                            GeneratHtml.GeneratContent(cnnl.GetPage().GetContent(), cnnl);
                            singleGen = true;
                        }
                    }

                    if (!singleGen)
                    {
                        GeneratHtml.GeneratChannelPage(channel);
                    }
                }
            }
        }
    }
}

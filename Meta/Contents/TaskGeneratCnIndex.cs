/*
 * Background task that regenerates static pages for a list of channels. For each channel, an exact
 * Channel marked OnlyIndex whose side page yields content is rendered as that content page; any
 * other channel gets its channel page, plus one page per sort item when sort generation is on.
 * When child generation is on, the whole subtree under each listed channel is processed the same
 * way. Progress holds a message naming the channel being built and is set to a completion message
 * after the loop ends. A failure on one channel is logged and the task moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Meta.Tasking;
using Meta.Data;

namespace Meta.Contents
{
    public class TaskGeneratCnIndex : IAsyncTask
    {
        /// <summary>
        /// A null list makes Target return at once without any work.
        /// </summary>
        List<IChannel> cns;
        bool childs;
        bool gsort;
        string progress = "";
        public TaskGeneratCnIndex(List<IChannel> cs,bool all,bool sort)
        {
            cns = cs;
            childs = all;
            gsort = sort;
        }
        public TaskGeneratCnIndex(List<IChannel>cs,bool all)
        {
            cns = cs;
            childs = all;
            // This overload never generates sort pages.
            gsort = false;
        }

        #region IAsyncTask 成员

        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            if (cns == null)
            {
                return;
            }

            foreach (IChannel ich in cns)
            {
                progress = "生成" + ich.ChannelName;

                bool done = false;
                try
                {
                    // Only the exact Channel type is checked; a subclass of Channel goes straight
                    // to the channel page path.
                    if (ich.GetType() == typeof(Channel))
                    {
                        Channel ch = ich as Channel;
                        if (ch.OnlyIndex)
                        {
                            Sidepage page = ch.GetPage();
                            if (page != null)
                            {
                                Content content = page.GetContent();
                                if (content != null)
                                { 
                                    GeneratHtml.GeneratContent(content,ch);
                                    done = true;
                                }
                            }
                        }
                    }
                    // Used both when the content path does not apply and when it yields no
                    // content.
                    if (!done)
                    {
                        GeneratChannelPage(ich);
                    }

                    
                }
                catch (Exception ex)
                {
                    // Errors are logged with the channel name; children are still generated
                    // because that check comes after the try.
                    Diagnostics.Log.WriteTrace(DateTime.Now + " 生成[" + ich.ChannelName + "] 时," + ex.Message);
                }
                // Runs outside the per-channel try, so an exception from the child pass is not
                // caught in this loop.
                if (childs)
                {
                    GeneratChilds(ich);
                }
            }
            progress = "任务已完成";
            
        }

        /// <summary>
        /// 生成频道页
        /// </summary>
        /// <param name="icn"></param>
        private void GeneratChannelPage(IChannel icn)
        {
            GeneratHtml.GeneratChannelPage(icn);
            Channel ch = icn as Channel;

            // Sort pages are produced only when gsort is set and the channel has a SortType.
            if (ch != null && gsort && !string.IsNullOrEmpty(ch.SortType))
            {
                List<EnumItem> enums = Dictionarys.GetDDEnums(ch.SortType);
                string contentpath = ch.ContentPath;
                NameValueCollection param = new NameValueCollection();

                foreach (EnumItem item in enums)
                {
                    param["sortid"] = item.Id.ToString();
                    // For sort item 12 the output is ChannelPath(ch) + "/12x0/" + ChannelPage.
                    param["__filename"] = Channels.ChannelPath(ch) + "/" + item.Id + "x0/" + ch.ChannelPage;

                    GeneratHtml.GeneratChannelPage(ch, param);
                }
            }
        }

        private void GeneratChilds(IChannel ccn)
        {
            foreach (IChannel channel in ccn.GetChilds)
            {
                // The progress message names both the parent and the child channel.
                progress = "生成" + ccn.ChannelName + "-"+channel.ChannelName;
                try
                {
                    bool done = false;
                    if (channel.GetType() == typeof(Channel))
                    {
                        Channel ch = channel as Channel;
                        if (ch.OnlyIndex)
                        {
                            Sidepage page = ch.GetPage();
                            if (page != null)
                            {
                                Content content = page.GetContent();
                                if (content != null)
                                {
                                    GeneratHtml.GeneratContent(content, ch);
                                    done = true;
                                }
                            }
                        }
                    }

                    if (!done)
                    {
                        GeneratChannelPage(channel);
                    }
                    
                }
                catch (Exception ex)
                {
                  
                    Diagnostics.Log.WriteTrace(DateTime.Now + " 生成["+channel.ChannelName+"] 时," + ex.Message);
                }
                // Recurses into each child that has children of its own, so the whole subtree is
                // covered.
                if (channel.GetChilds.Count > 0)
                {
                    GeneratChilds(channel);
                }
            }
        }
        #endregion
    }
     
}

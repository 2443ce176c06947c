/*
 * Lists the child channels of a channel for a channel tag, optionally limited to one content
 * type's plugin index. It marks the current channel and its ancestors through an "add" value, cuts
 * out one page, and can group the result. A v attribute of 1 selects DisplayStyle.Style; any other
 * value selects DisplayStyle.CnView.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Collections.Generic;
    using Meta.Generating;
    using Meta.Data;
    using Meta.Generating.Tags;
    using Meta.Formatting;
    using System.Web.UI;
    using System.Web;
    /// <summary>
    /// 输出栏目标签
    /// </summary>
    public class Cns : DataList
    {
        public Cns(string expression) : base(expression) { }

        public Cns(string att, string par) : base(att, par) { }
        /// <summary>
        /// 判断父栏目
        /// </summary>
        private bool IsParent(Channel parent, Channel cn)
        {
            // The walk starts at cn's parent, so a channel never counts as its own parent. A
            // channel with no ancestors returns false.
            Channel ca = cn.Parent;
            while (ca!=null)
            {
                if (ca.ChannelId== parent.ChannelId) return true;
                ca = ca.Parent;
            }
            return false;
        }
        protected override object GetProvider()
        {
            int cid =Attributes.GetInt("cid");
            // A negative cid falls back to the pid attribute.
            if (cid < 0)
                cid = Attributes.GetInt("pid");
            
            int style = Attributes.GetInt("v", 0);
            string type = Attributes["type"];
            int chindex = -1;
            if (!string.IsNullOrEmpty(type))
            {
                PluginItem p = ContentConfig.GetConfig().Get(type);
                // chindex stays -1 when type is empty or unknown. Only a positive plugin ID
                // selects the type-filtered overload.
                if (p != null) chindex = p.ID;
            }
            List<Channel> list = null;
            if (chindex > 0)
            {
                list = Channels.GetChannels(cid, chindex, style == 1 ? DisplayStyle.Style : DisplayStyle.CnView);
            }
            else
            {
                list = Channels.GetChannels(cid, style == 1 ? DisplayStyle.Style : DisplayStyle.CnView);
            }
            
            int cid_ = Template.Attributes.GetInt("channelid");
            Channel cd=Channels.GetChannel(cid_);
            if (!string.IsNullOrEmpty(this.Attributes["add"]))
            {
                // add is split on '|'. The first part goes to the template's current channel and
                // to any listed channel that is its ancestor; the second part, or an empty string,
                // goes to every other channel. For example, add="on|off" marks the active branch
                // "on".
                string[] para = this.Attributes["add"].Split(new char[]{'|'},StringSplitOptions.RemoveEmptyEntries);
                foreach (Channel cn in list)
                {
                    if (cd != null)
                    {
                        if (cd.ChannelId == cn.ChannelId || IsParent(cn, cd))
                        {
                            cn["add"] = para[0];
                            continue;
                        }
                    }
                    cn["add"]=para.Length>1?para[1]:"";
                }
            }

            // pageindex defaults to 1. Without a positive pagesize, the whole list is kept.
            int pageindex = Attributes.GetInt("pageindex", 1);
            int pagesize = Attributes.GetInt("pagesize");
            if (pageindex > 0 && pagesize > 0)
            {
                // havecount is the last index to skip: page 3 at size 10 gives 19, so items 20 to
                // 29 are taken. The loop stops once pagesize items are collected.
                int havecount = (pageindex - 1) * pagesize - 1;
                List<Channel> blist = new List<Channel>();
                for (int i = 0; blist.Count < pagesize && i < list.Count; i++)
                {
                    if (i > havecount)
                    {
                        Channel cm = list[i];
                        blist.Add(cm);
                    }
                }
                list = blist;
            }
            int group = Attributes.GetInt("group");
            if (group > 0)
            {
                // A positive group attribute returns GroupList.GetList's grouped result instead of
                // the flat list.
                return GroupList.GetList(list, group);
            }
            return list;
        }
    }
}

/*
 * Lists the visible channels ChannelManager returns for id -1, cut to one page when both pageindex
 * and pagesize are positive.
 */
using System;
using System.Collections.Generic;
using Meta.Portal;
using Meta.Portal.Tags;
using FendeVo.Configuration;
using Meta.Portal.Channels;

namespace FendeVo.Template
{
    public class Menu : DataList
    {
        public Menu(string expression)
            : base(expression)
        { }
        public Menu(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            List<Channel> list = ChannelManager.GetChannels(-1, DisplayStyle.Visible);
            int pageIndex = Attributes.GetInt("pageindex");
            int pageSize = Attributes.GetInt("pagesize");
            if (pageIndex > 0 && pageSize > 0)
            {
                // min is the last index before the page. Example: pageIndex 2 and pageSize 5 give
                // min 4, so indices 5 to 9 are taken, or fewer at the end of the list.
                int min = (pageIndex - 1) * pageSize - 1;
                List<Channel> temp = new List<Channel>();
                for (int i = 0; temp.Count < pageSize && i < list.Count; i++)
                {
                    if (i > min)
                    {
                        temp.Add(list[i]);
                    }
                }
                return temp;
            }
            return list;
        }
    }
}

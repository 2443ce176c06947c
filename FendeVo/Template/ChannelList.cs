/*
 * Collects the channels ChannelManager.GetChannels returns for each id in the comma-separated
 * channelId attribute, orders them by a ChannelStatistical property named in sortorder, and
 * returns them highest first, cut to count. Sort is a selection sort that reads each channel's
 * statistics through ChannelStatistical.ToCount and picks the property by reflection through
 * GetPropertyInfo. The min field holds the smallest index found in the current pass. If sorting
 * throws, for instance because sortorder names no int property, the collected list is returned in
 * the order it was gathered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using Meta.Web;
using Meta;

namespace FendeVo.Template
{
    public class ChannelList : DataList
    {
        public ChannelList(string expression)
            : base(expression)
        { }
        public ChannelList(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            string ids = Attributes["channelId"];
            List<Channel> temp = new List<Channel>();
            foreach (string str in ids.Split(','))
            {
                // Parts that Utils.ToInt turns into a negative number are skipped. Results for
                // every other id are appended in order, so a channel listed under two ids appears
                // twice.
                int id = Utils.ToInt(str);

                if (id > -1)
                {
                    List<Channel> lists = ChannelManager.GetChannels(id);
                    foreach (Channel item in lists)
                    {
                        temp.Add(item);
                    }
                }
            }

            string sortorder = Attributes["sortorder"];
            try
            {
                Sort(temp, sortorder);
                int count = Attributes.GetInt("count");
                List<Channel> result = new List<Channel>();
                int next = 0;
                // Sort leaves counts in ascending order, so walking backwards yields the highest
                // first. A count of 0 or less, as when the attribute is absent, returns the whole
                // list.
                for (int i = temp.Count - 1; i >= 0; i--)
                {
                    result.Add(temp[i]);
                    next++;
                    if (count > 0 && next >= count)
                    {
                        break;
                    }
                }
                return result;
            }
            catch
            {
                return temp;
            }
        }

        /// <summary>
        /// Sorts ascending in place; the strict less-than keeps the earlier element on ties.
        /// Example: counts 5, 2, 9 set min to 1 on the first pass and the swap gives 2, 5, 9.
        /// Statistics and the property are looked up again on every comparison.
        /// </summary>
        public void Sort(List<Channel> list, string sort)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                this.min = i;
                for (int j = i + 1; j < list.Count; j++)
                {
                    ChannelStatistical a = ChannelStatistical.ToCount(list[j].ChannelId);
                    ChannelStatistical b = ChannelStatistical.ToCount(list[min].ChannelId);
                    PropertyInfo pa = GetPropertyInfo(sort);
                    int acount = (int)pa.GetValue(a, null);
                    int bcount = (int)pa.GetValue(b, null);
                    if (acount < bcount)
                    {
                        this.min = j;
                    }
                }
                Channel temp = list[min];
                list[min] = list[i];
                list[i] = temp;
            }
        }

        /// <summary>
        /// Matches case-insensitively against ChannelStatistical's public properties and returns
        /// null when none matches.
        /// </summary>
        PropertyInfo GetPropertyInfo(string name)
        {
            PropertyInfo[] pis = typeof(ChannelStatistical).GetProperties();
            foreach (PropertyInfo pi in pis)
            {
                if (pi.Name.ToLower() == name.ToLower())
                {
                    return pi;
                }
            }
            return null;
        }

        //字内部字段
        int min;

    }
}

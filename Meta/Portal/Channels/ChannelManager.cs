/*
 * Gives static access to the channel tree. The tree is built on one list of all channels, loaded
 * from PortalDataProvider and cached under the key Channels. Lookups and child queries scan that
 * list linearly, and tree walks follow ParentId upward until the root marker -1. The returned
 * Channel objects are the cached instances themselves, so changes made to them are seen by every
 * later reader until the entry is dropped. ChannelOperate removes the entry before each write so
 * the next read reloads, and channel parameters are cached separately by channel id and code.
 */
using System.Collections.Generic;
using Meta.Portal.DataProvider;
using System.Web;
using Meta.Web;
using Meta;
using ChannelParameter = Meta.Contents.ChannelParameter;

namespace Meta.Portal.Channels
{
    public class ChannelManager
    {
        /// <summary>
        /// 获取栏目
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public static Channel GetChannel(int channelId)
        {
            // Linear scan of the cached list; returns null when no channel has the id.
            List<Channel> cls = GetChannels();
            foreach (Channel cn in cls)
            {
                if (cn.ChannelId == channelId)
                {
                    return cn;
                }
            }

            return null;
        }

        public static List<Channel> GetChannels()
        {
            // Loaded once and shared by every query in this class; ChannelOperate removes this
            // key.
            string key = string.Format("Channels");
            List<Channel> data = MCache.Get(key) as List<Channel>;
            if (data == null)
            {
                data = PortalDataProvider.Instance().GetChannels();

                MCache.Insert(key, data, 720);
            }
            return data;
        }

        /// <summary>
        /// 获取子栏目
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public static List<Channel> GetChannels(int parentId)
        {
            // Direct children only, in the order of the cached list, which ChannelOperate and
            // ChanageSortOrder treat as sibling order.
            List<Channel> data = GetChannels();
            List<Channel> returnValue = new List<Channel>();
            foreach (Channel cn in data)
            {
                if (cn.ParentId == parentId)
                {
                    returnValue.Add(cn);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 获取子栏目
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public static List<Channel> GetChannels(int parentId, DisplayStyle displayStyle)
        {
            List<Channel> data = GetChannels();
            List<Channel> returnValue = new List<Channel>();
            foreach (Channel cn in data)
            {
                if (cn.ParentId == parentId)
                {
                    // None keeps all children, Hidden keeps those whose Display is 0, and any
                    // other style keeps those whose Display equals Visible (1); InDisplayStyle
                    // applies the same rule.
                    switch (displayStyle)
                    {
                        case DisplayStyle.None:
                            break;
                        case DisplayStyle.Hidden:
                            if (cn.Display != 0)
                                continue;
                            break;
                        default:
                            if (cn.Display != (int)DisplayStyle.Visible)
                                continue;
                            break;
                    }
                    returnValue.Add(cn);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 获取栏目及子栏目
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public static List<Channel> GetChannels(int parentId, bool lowLevel)
        {
            // Returns every descendant at any depth through IsChild, not just direct children;
            // with lowLevel, only descendants that have no children of their own. Each IsLowLevel
            // check scans the whole list, so the cost grows with the square of the channel count.
            List<Channel> data = GetChannels();
            List<Channel> returnValue = new List<Channel>();
            foreach (Channel cn in data)
            {
                if (lowLevel)
                {
                    if (IsLowLevel(cn) && IsChild(cn, parentId))
                    {
                        returnValue.Add(cn);
                    }
                }
                else
                {
                    if (IsChild(cn, parentId))
                    {
                        returnValue.Add(cn);
                    }
                }
            }

            return returnValue;
        }
        public static List<Channel> GetChannels(int parentId, int contentType, bool lowLevel)
        {
            // Same as the overload above, restricted to channels of the given content type.
            List<Channel> data = GetChannels();
            List<Channel> returnValue = new List<Channel>();
            foreach (Channel cn in data)
            {
                if (cn.ContentType == contentType)
                {
                    if (lowLevel)
                    {
                        if (IsLowLevel(cn) && IsChild(cn, parentId))
                        {
                            returnValue.Add(cn);
                        }
                    }
                    else
                    {
                        if (IsChild(cn, parentId))
                        {
                            returnValue.Add(cn);
                        }
                    }
                }
            }

            return returnValue;
        }
        public static List<Channel> GetChannels(int parentId, int contentType, DisplayStyle displayStyle)
        {
            // Direct children only, filtered by both content type and display style.
            List<Channel> data = GetChannels();
            List<Channel> returnValue = new List<Channel>();
            foreach (Channel cn in data)
            {
                if (cn.ParentId == parentId && cn.ContentType == contentType && InDisplayStyle(cn, displayStyle))
                {
                    returnValue.Add(cn);
                }
            }

            return returnValue;
        }
        /// <summary>
        /// True when parentId is the direct parent or any further ancestor. For example, with the
        /// chain 9 → 5 → 2 → -1, IsChild(channel 9, 2) sees parent 5, then reads channel 5's parent
        /// 2 and matches. The id is compared before the loop test, so parentId -1 matches every
        /// channel whose chain reaches the root.
        /// </summary>
        public static bool IsChild(Channel cn, int parentId)
        {
            if (cn.ParentId == parentId)
            {
                return true;
            }

            int id = cn.ParentId;

            while (id != -1)
            {
                Channel ch = GetChannel(id);
                id = ch.ParentId;
                if (id == parentId)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// A leaf: no channel in the list names this one as its parent.
        /// </summary>
        static bool IsLowLevel(Channel cn)
        {
            List<Channel> data = GetChannels();
            foreach (Channel tmp in data)
            {
                if (tmp.ParentId == cn.ChannelId)
                {
                    return false;
                }
            }

            return true;
        }
        static bool InDisplayStyle(Channel cn, DisplayStyle displayStyle)
        {
            if (displayStyle == DisplayStyle.None)
            {
                return true;
            }
            else if (displayStyle == DisplayStyle.Hidden)
            {
                return cn.Display == 0;
            }
            else
            {
                return cn.Display == (int)DisplayStyle.Visible;
            }
        }

        /// <summary>
        /// 栏目操作
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="operate"></param>
        /// <returns></returns>
        public static Channel ChannelOperate(Channel cn, Operate operate)
        {
            // Siblings are read from the cache before it is cleared. On Create the new channel
            // gets one more than the last sibling's SortOrder: siblings ending with SortOrder 4
            // give 5, and no siblings give 0.
            List<Channel> data = GetChannels(cn.ParentId);
            int id = 0;
            if (data.Count > 0)
            {
                id = data[data.Count - 1].SortOrder + 1;
            }
            // Once the entry is removed, the next GetChannels call reloads the list from the
            // provider.
            MCache.Remove("Channels");
            if (operate == Operate.Create)
            {
                cn.SortOrder = id;
            }
            return PortalDataProvider.Instance().ChannelOperate(cn, operate);
        }

        public static void ChanageSortOrder(int channelId, int id)
        {
            // Expects an existing channel id; the value is saved as given, without shifting any
            // siblings.
            Channel cn = GetChannel(channelId);
            cn.SortOrder = id;
            ChannelOperate(cn, Operate.Update);
        }
        public static void ChanageSortOrder(int channelId, bool moveUp)
        {
            Channel cn = GetChannel(channelId);
            if (cn == null)
                return;

            // Moves the channel one step by swapping SortOrder with its neighbour in sibling list
            // order; at either end nothing changes.
            List<Channel> data = GetChannels(cn.ParentId);
            int index = 0;
            Channel neighbour = null;
            for (int i = 0; i < data.Count; i++)
            {
                if (channelId == data[i].ChannelId)
                {
                    index = i;
                    break;
                }
            }
            if (moveUp)
            {
                if (index == 0)
                {
                    return;
                }

                neighbour = data[index - 1];
            }
            else
            {
                if (index == data.Count - 1)
                {
                    return;
                }

                neighbour = data[index + 1];
            }

            int sortOrder = cn.SortOrder;
            cn.SortOrder = neighbour.SortOrder;
            neighbour.SortOrder = sortOrder;
            // Both channels are saved. Each save clears the cache, so the second save reloads the
            // list before its write.
            ChannelOperate(cn, Operate.Update);
            ChannelOperate(neighbour, Operate.Update);

        }
        /// <summary>
        /// 获取栏目路径
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        public static string ChannelPath(Channel cn)
        {
            // Collects the channel's code, then each ancestor's code nearest first, and prepends
            // each one so the root ends up first. For example, news with parent 3, where 3 is site
            // with parent -1, gives "/site/news". The walk stops at a negative parent id or when a
            // parent is not found.
            List<string> s = new List<string>();
            s.Add(cn.ChannelCode);
            Channel channel = cn;
            while (channel != null && channel.ParentId > -1)
            {
                channel = GetChannel(channel.ParentId);
                if (channel != null)
                    s.Add(channel.ChannelCode);
            }
            string paramPath = "";
            for (int i = 0; i < s.Count; i++)
            {
                paramPath = "/" + s[i] + paramPath;
            }

            return paramPath;
        }

        /// <summary>
        /// Joins the ancestor ids from the root down with the separator (a comma by default) and
        /// appends the channel's own id when self is true. With root 2, its child 5 and grandchild
        /// 9, channel 9 gives "2,5,9" with self and "2,5" without.
        /// </summary>
        public static string GetPathIdString(Channel cn, bool self, string separator)
        {
            Channel[] pk = GetParentList(cn);
            string pkIds = "";

            string sep = string.IsNullOrEmpty(separator) ? "," : separator;
            foreach (Channel tmp in pk)
            {
                if (pkIds.Length > 0)
                {
                    pkIds += sep;
                }
                pkIds += tmp.ChannelId.ToString();
            }
            if (self)
            {
                if (pkIds.Length > 0)
                {
                    pkIds += sep;
                }

                pkIds += cn.ChannelId;
            }

            return pkIds;
        }

        /// <summary>
        /// Ancestors from the root down, excluding cn itself; null gives an empty array. A missing
        /// parent ends the walk through the swallowed exception, keeping the ancestors found so
        /// far.
        /// </summary>
        public static Channel[] GetParentList(Channel cn)
        {
            Channel tmpCn = cn;
            if (tmpCn == null)
            {
                return new Channel[0];
            }

            List<Channel> cls = new List<Channel>();
            try
            {
                while (tmpCn.ParentId != -1)
                {
                    tmpCn = GetChannel(tmpCn.ParentId);
                    if (tmpCn != null)
                        cls.Add(tmpCn);
                }
            }
            catch { }

            Channel[] returnValue = new Channel[cls.Count];

            // cls holds the ancestors nearest first; this copies it in reverse so index 0 is the
            // root, e.g. [5, 2] becomes [2, 5].
            int maxI = cls.Count - 1;
            for (int i = maxI; i > -1; i--)
            {
                returnValue[maxI - i] = cls[i];
            }

            return returnValue;
        }

        /// <summary>
        /// 获取栏目参数
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public static ChannelParameter GetParameter(int channelId, string paramCode)
        {
            // Cached under a key made of both channel id and code, e.g. ChannelParameter-7-title.
            string key = string.Format("ChannelParameter-{0}-{1}", channelId, paramCode);
            ChannelParameter returnValue = MCache.Get(key) as ChannelParameter;
            if (returnValue == null)
            {
                PortalDataProvider dc = PortalDataProvider.Instance();
                returnValue = dc.GetParameter(channelId, paramCode);
                MCache.Insert(key, returnValue);
            }

            return returnValue;
        }
        /// <summary>
        /// 获取栏目参数集
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public static List<ChannelParameter> GetParams(int channelId)
        {
            // The whole parameter list of one channel; Channel.Params keeps its own reference to
            // the returned list.
            string key = string.Format("ChannelParameter-{0}", channelId);
            List<ChannelParameter> returnValue = MCache.Get(key) as List<ChannelParameter>;
            if (returnValue == null)
            {
                PortalDataProvider dc = PortalDataProvider.Instance();
                returnValue = dc.GetParams(channelId);
                MCache.Insert(key, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// 栏目参数操作
        /// </summary>
        /// <param name="param"></param>
        /// <param name="operate"></param>
        /// <returns></returns>
        public static void ParameterOperate(ChannelParameter param, Operate operate)
        {
            // Cached entries matched by this pattern are removed before the write, so later reads
            // go back to the provider.
            MCache.RemoveByPattern("ChannelParameter.");
            PortalDataProvider dc = PortalDataProvider.Instance();
            dc.ParameterOperate(param, operate);
        }

        /// <summary>
        /// 获取栏目参数
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public static ChannelParameter GetParameter(int paramId)
        {
            // Looks up a single parameter by its own id rather than by channel and code.
            string key = string.Format("ChannelParameter-{0}", paramId);
            ChannelParameter returnValue = MCache.Get(key) as ChannelParameter;
            if (returnValue == null)
            {
                PortalDataProvider dc = PortalDataProvider.Instance();
                returnValue = dc.GetParameter(paramId);
                MCache.Insert(key, returnValue);
            }

            return returnValue;
        }
    }
}

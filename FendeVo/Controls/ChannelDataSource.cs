/*
 * Supplies channel lists for a linked drop-down. Given a channel id as text, GetChildList returns
 * that channel's children and GetList returns its siblings. Both results pass through Copy, which
 * filters by ContentType and, when Validate is set, by admin permission. A non-empty result gets a
 * placeholder entry with ChannelId -1 and NoneText at the front, so -1 also stands for "nothing
 * selected".
 */
using System.Collections.Generic;
using System.Text;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
namespace FendeVo.Controls
{
    /// <summary>
    /// 频道下拉列表数据源
    /// </summary>
    public class ChannelDataSource : ILinkageDataSource
    {
        string none = MContext.GetString("selectnone");
        /// <summary>
        /// A value of -1 means no content-type filter; any other value keeps only channels whose
        /// ContentType matches it exactly.
        /// </summary>
        int ctype = -1;
        bool validate = false;
        public string NoneText
        {
            get { return none; }
            set { none = value; }
        }
        public int ContentType
        {
            get { return ctype; }
            set { ctype = value; }
        }
        public bool Validate
        {
            get { return validate; }
            set { validate = value; }
        }
        /// <summary>
        /// Any text that int.Parse rejects, including null or empty, maps to -1, which both list
        /// methods treat as "no channel".
        /// </summary>
        int IntParse(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Fills a new list and leaves the source list unchanged, so the placeholder inserted later
        /// never touches what ChannelManager returned.
        /// </summary>
        List<Channel> Copy(List<Channel> list)
        {
            List<Channel> temp = new List<Channel>();
            foreach (var item in list)
            {
                if (ContentType > -1)
                    if (item.ContentType != ContentType)
                        continue;
                if (Validate && !Validator.ChannelValidate(PermissionAccess.Admin, item.ChannelId))
                    continue;
                temp.Add(item);
            }
            return temp;
        }
        /// <summary>
        /// 取当前节点的子类别
        /// </summary>
        /// <returns></returns>
        public object GetChildList(string val)
        {
            int pid = IntParse(val);
            // An unparsable id yields an empty list with no placeholder.
            if (pid == -1)
            {
                return new List<Channel>();
            }
            List<Channel> list = Copy(ChannelManager.GetChannels(pid));
            // The placeholder is added only when some channel survived filtering, so an empty
            // result stays empty.
            if (list.Count > 0)
            {
                Channel item = new Channel();
                item.ChannelId = -1;
                item.ChannelName = NoneText;
                list.Insert(0, item);
            }
            return list;
        }
        /// <summary>
        /// 取同级点
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public object GetList(string val)
        {
            int pid = IntParse(val);
            List<Channel> list = new List<Channel>();
            // An id of -1, or unparsable input, lists the channels under parent -1; for example
            // "abc" returns the same list as "-1".
            if (pid == -1)
            {
                list = Copy(ChannelManager.GetChannels(-1));
            }
            else
            {
                Channel node = ChannelManager.GetChannel(pid);
                // An id with no matching channel returns an empty list with no placeholder.
                if (node == null)
                {
                    return list;
                }
                list = Copy(ChannelManager.GetChannels(node.ParentId));
            }
            if (list.Count > 0)
            {
                Channel item = new Channel();
                item.ChannelId = -1;
                item.ChannelName = NoneText;
                list.Insert(0, item);
            }
            return list;
        }
    }
}

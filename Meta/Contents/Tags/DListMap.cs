/*
 * Builds breadcrumb entries as PathItem text/url pairs. A channel found from the template's
 * channelId contributes its parent list, then itself, then an optional category entry from sortId.
 * Without such a channel, the special from specialId and its parent are used. Next come the
 * ancestors of the current content and, when the template has an ID, a body entry. A separator
 * follows every entry and the trailing one is removed; desc reverses the whole list. Exceptions
 * are swallowed, so whatever was collected before a failure is returned.
 */
using System;
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 路径图
    /// </summary>
    public class Map : Meta.Generating.Tags.DataList
    {
        /// <summary>
        /// Caches the separator text read from bre, so the attribute is read once while it is
        /// non-empty.
        /// </summary>
        private string separator;
        public Map(string expression)
            : base(expression)
        {
        }
        public Map(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            // With url=1, channel entries link to their page for the template's sortId instead of
            // their plain Url.
            int isUrl = this.Attributes.GetInt("url", 0);
            // Entries and separators alternate in the list, and alternating items are rendered
            // with the {text} format.
            this.AlternatingItemFormat = "{text}";
            List<PathItem> items = new List<PathItem>();
            try
            {
                string channelId = this.Template.Attributes["channelId"];
                if (!string.IsNullOrEmpty(channelId))
                {
                    // A non-numeric channelId makes int.Parse throw before anything is added, so
                    // the outer catch leaves an empty list.
                    int cid = int.Parse(channelId);
                    IChannel[] btree = null;
                    Channel cn = Channels.GetChannel(cid);
                    PathItem ctgOfThisChannel = null;
                    if (cn != null)
                    {
                        #region 专栏频道

                        Channel[] parents = Channels.GetParentList(cn);
                        // Holds the parents in the order GetParentList returns them, with the
                        // channel itself last.
                        btree = new Channel[parents.Length + 1];
                        parents.CopyTo(btree, 0);
                        btree[btree.Length - 1] = cn;
                        int sortId = this.Template.Attributes.GetInt("sortId");
                        // The category entry is made only when sortId is positive and the
                        // dictionary item exists. Its text is the item's Code.
                        if (sortId > 0)
                        {
                            EnumItem eit = Dictionarys.GetDDItem(sortId);
                            if (eit != null)
                            {
                                ctgOfThisChannel = new PathItem(eit.Code, cn.PageUrl(sortId.ToString(), "0", "0"));
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region 专栏
                        int specialId = this.Template.Attributes.GetInt("specialId");
                        Special sp = Specials.GetSpecial(specialId);
                        if (sp != null)
                        {
                            // A parent special is prepended only when ParentId is above -1.
                            if (sp.ParentId > -1)
                            {
                                btree = new IChannel[] { Specials.GetSpecial(sp.ParentId), sp };
                            }
                            else
                            {
                                btree = new IChannel[] { sp };
                            }
                        }
                        #endregion
                    }
                    // If neither a channel nor a special was found, btree is still null here. The
                    // loop then throws, and the outer catch returns an empty list.
                    foreach (IChannel c in btree)
                    {
                        // Only ids below Channels.SidepageChannelFactor get an entry.
                        if (c.ChannelId < Channels.SidepageChannelFactor)
                        {
                            string name = c.ChannelName;
                            string url = c.IndexPage;
                            // The exact type is compared, so subclasses keep IndexPage as their
                            // link.
                            if (c.GetType() == typeof(Channel))
                            {
                                if (isUrl == 1 && ctgOfThisChannel != null)
                                {
                                    //如果当前最终页需要栏目的分类id
                                    url = ((Channel)c).PageUrl(this.Template.Attributes["sortId"], "0", "0");
                                }
                                else
                                {
                                    url = ((Channel)c).Url;
                                }
                            }
                            else if (c.GetType() == typeof(Special))
                            {
                                url = ((Special)c).Url;
                            }
                            PathItem item = new PathItem(name, url);
                            items.Add(item);
                            // Every entry is followed by a fresh separator item, and the last one
                            // is dropped after the loop.
                            items.Add(_Separator);
                        }
                    }
                    if (ctgOfThisChannel != null)
                    {
                        items.Add(ctgOfThisChannel);
                        items.Add(_Separator);
                    }
                    #region 文章
                    try
                    {
                        Content content = this.Template.CurrentData as Content;
                        List<Content> parnetts = new List<Content>();
                        // Parents are walked until a ParentId of Guid.Empty or a missing record.
                        // They are collected nearest first, so the loop below adds the topmost
                        // first.
                        while (content != null && content.ParentId != Guid.Empty)
                        {
                            content = Accessor.GetContent(content.ParentId);
                            if (content != null)
                            {
                                parnetts.Add(content);
                            }
                        }
                        for (int i = parnetts.Count - 1; i > -1; i--)
                        {
                            items.Add(new PathItem(parnetts[i].Subject, parnetts[i].PageUrlB));
                            items.Add(_Separator);
                        }
                        // The body entry links to "#" and reads "正文" unless the body attribute
                        // overrides its text.
                        string contentId = this.Template.Attributes["ID"];
                        if (!string.IsNullOrEmpty(contentId))
                        {
                            string paper = this.Attributes["body"];
                            string body = !string.IsNullOrEmpty(paper) ? paper : "正文";
                            string bodyUrl = "#";
                            PathItem pi = new PathItem(body, bodyUrl);
                            items.Add(pi);
                            items.Add(_Separator);
                        }
                    }
                    catch
                    {
                    }
                    #endregion
                }
                // Removes the trailing separator. On an empty list RemoveAt(-1) throws, and the
                // catch returns the empty list.
                items.RemoveAt(items.Count - 1);
            }
            catch
            {
            }
            #region 翻转
            // Reversal turns [A, sep, B] into [B, sep, A].
            bool isDesc = this.Attributes.GetBool("desc");
            if (isDesc)
            {
                List<PathItem> list = new List<PathItem>();
                for (int i = items.Count - 1; i > -1; i--)
                {
                    list.Add(items[i]);
                }
                items = list;
            }
            #endregion
            return items;
        }

        private PathItem _Separator
        {
            // Returns a new item on every call, falling back to "&nbsp;&gt;&nbsp;" when bre is
            // empty. Its empty url marks it as a separator rather than a link.
            get
            {
                if (string.IsNullOrEmpty(separator))
                {
                    separator = Attributes["bre"];
                    if (string.IsNullOrEmpty(separator))
                    {
                        separator = "&nbsp;&gt;&nbsp;";
                    }
                }
                return new PathItem(separator, "");
            }
        }
    }
    public class PathItem
    {
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        private string url;
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        public PathItem(string t, string u)
        {
            text = t;
            url = u;
        }
    }

}

/*
 * Describes a special topic as a channel-like object, so code that works with IChannel can treat
 * it like a channel: ChannelName, Template, Params and GetChilds map topic data onto that
 * interface. Its public address is built in Url, which prefers NavigateUrl, then a dynamic aspx
 * page when the site config asks for one, and otherwise joins the ancestor code path from GetPath
 * with SpecialPage. GetPath climbs parent ids through Specials.GetSpecial, so the result depends
 * on stored parents and not only on this object's fields. Child topics are fetched from Specials
 * on each read of Childs and are not cached.
 */
using System;
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 表示一个专题
    /// </summary>
    public class Special : BaseObject, IChannel
    {
        public int SpecialId
        {
            get { return this.specialId; }
            set { this.specialId = value; }
        }
        public int ParentId
        {
            get { return this.parentId; }
            set { this.parentId = value; }
        }
        public int ChannelId
        {
            get { return this.channelId; }
            set { this.channelId = value; }
        }
        public string SpecialCode
        {
            get { return this.specialCode; }
            set { this.specialCode = value; }
        }
        public string SpecialName
        {
            get { return this.specialName; }
            set { this.specialName = value; }
        }
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
        public string SpecialTemplate
        {
            get { return this.specialTemplate; }
            set { this.specialTemplate = value; }
        }
        public string ImageUrl
        {
            get { return this.imageUrl; }
            set { this.imageUrl = value; }
        }
        public int Display
        {
            get { return this.display; }
            set { this.display = value; }
        }
        public int SortOrder
        {
            get { return this.sortOrder; }
            set { this.sortOrder = value; }
        }

        public string NavigateUrl
        {
            get { return this.navigateUrl; }
            set { this.navigateUrl = value; }
        }

        public string KeyWords
        {
            get { return this.keyWords; }
            set { this.keyWords = value; }
        }

        public string SpecialPage
        {
            get
            {
                // Null reads as an empty string, and the field is updated to match, so Url and
                // IndexPage can call StartsWith on it without a null check.
                if (specialPage == null) specialPage = "";
                return specialPage;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // One leading slash or backslash is removed so the page always joins GetPath
                    // with a single "/". Null or empty values are ignored and the old value is
                    // kept.
                    if (value.StartsWith("/") || value.StartsWith("\\"))
                    {
                        specialPage = value.Substring(1);
                        return;
                    }
                    specialPage = value;
                }
            }
        }

        public string Url
        {
            get
            {
                // A navigate URL overrides everything; {0} in it is replaced with SpecialId.
                if (!string.IsNullOrEmpty(NavigateUrl))
                    return string.Format(NavigateUrl, SpecialId);
                SiteConfig siteConfig = SiteConfig.GetConfig();
                string sitePath = siteConfig.SiteUrl;
                if (siteConfig.AspxPage)
                    return sitePath + "/page-" + Template.IndexOf(".").ToString("00") + Template.Replace(".", "").Replace("/", "-") + ".aspx?c=spe&i=" + SpecialId;
                string path = GetPath();
                // The setter strips one leading slash, so this normally adds the separator: code
                // "a" under a parent with code "root" and page "index.html" gives
                // "/root/a/index.html".
                if (!SpecialPage.StartsWith("/")) path += "/";
                path += SpecialPage;
                return sitePath + path;
            }
        }

        /// <summary>
        /// Builds "/root/child/this" by prefixing the codes of each ancestor. The walk stops at
        /// parentId 0 or below, or at a missing special; a cycle in parent ids would loop forever.
        /// </summary>
        string GetPath()
        {
            string path = SpecialCode;
            int parentId = this.parentId;
            while (parentId > 0)
            {
                Special s = Specials.GetSpecial(parentId);
                if (s != null)
                {
                    // The slash is added before each parent code is prefixed, so child "c" under
                    // "b" becomes "/c" and then "b/c". An empty path gets no slash.
                    if (!string.IsNullOrEmpty(path) && !path.StartsWith("/")) 
                        path = "/" + path;
                    path = s.SpecialCode + path;
                    parentId = s.parentId;
                }
                else
                    parentId=-1;
            }
            if (!string.IsNullOrEmpty(path) && !path.StartsWith("/")) 
                path = "/" + path;
            return path;
        }
        public string ChannelName
        {
            get { return SpecialName; }
        }

        public string Template
        {
            get { return SpecialTemplate; }
        }
        /// <summary>
        /// 主页(id.aspx或默认地址)
        /// </summary>
        public string IndexPage
        {
            get
            {
                // Builds the same path as the static branch of Url, but without the site URL,
                // NavigateUrl or the aspx option, so it stays relative to the site root.
                string path = GetPath();
                if (!SpecialPage.StartsWith("/")) path += "/";
                path += SpecialPage;
                return path;
            }
        }

        public List<ChannelParameter> Params
        {
            // Always returns a new empty list, because topics carry no channel parameters.
            get { return new List<ChannelParameter>(); }
        }
        /// <summary>
        /// 返回子栏目ID(s,s,s)
        /// </summary>
        public string Ids
        {
            get
            {
                List<object> chs = Childs;
                List<string> ids = new List<string>();
                // Childs holds only Special objects, so the cast in the foreach holds. Only the
                // first 100 children are listed.
                foreach (Special c in chs)
                {
                    ids.Add(c.SpecialId.ToString());
                }
                return string.Join(",", ids.ToArray());
            }
        }
        public List<object> Childs
        {
            get
            {
                // Not cached: each read queries page 1 with up to 100 items for this SpecialId, so
                // Ids and GetChilds each run a fresh query.
                return Specials.GetSpecials(SpecialId, 1, 100).List;
            }
        }
        public List<IChannel> GetChilds
        {
            get
            {
                List<object> chs = Childs;
                List<IChannel> childChannels = new List<IChannel>();
                // Each Special implements IChannel, so it is added to the list without conversion.
                foreach (Special c in chs)
                {
                    childChannels.Add(c);
                }
                return childChannels;
            }
        }

        /// <summary>
        /// A value of -1 for specialId and parentId is the unsaved default. A parentId of -1 or 0
        /// makes GetPath use only this topic's own code. display starts at 1.
        /// </summary>
        private int specialId=-1;
        private int parentId =-1;
        private int channelId;
        private string specialCode;
        private string specialName;
        private string description;
        private string specialTemplate;
        private string specialPage;
        private string imageUrl;
        private int display = 1;
        private int sortOrder;
        private string navigateUrl;
        private string keyWords;
    }
}

/*
 * Holds one site channel's settings and derives its paths, URLs, templates and inherited options
 * from them, asking the static Channels helper for parents, children, paths and side pages. Many
 * getters fill a private field on first read and reuse it afterwards, so a later change to a
 * source property does not refresh ContentPath, ChannelPagePath, ContentTemplate, Parent, GetPage,
 * ContentCount, GetRemType or GetSortType. URL building runs through OriginalUrl, which combines
 * SiteConfig, UrlStyle and FormatUrl into the raw address. Url then trims index or default file
 * names, and PageUrl adds sort, admin and template parts. Template, RemType and SortType fall back
 * up the parent chain when empty.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Meta.Passport;
using Meta.Data;
using Meta;

namespace Meta.Contents
{
    /// <summary>
    /// 栏目
    /// </summary>
    public class Channel : BaseObject , IChannel
    {

	    int channelId;
        /// <summary>
        /// -1 means no parent; every parent lookup below requires a value above zero.
        /// </summary>
        int parentId = -1;
        string channelCode;
        string channelName;
        string comment;
        string contentTemplate;
        string contentPath;
        string extension;
        string channelTemplate;
        string channelPage;
        int display = 1;
        int approval = -1;
        bool onlyIndex;
        string imageUrl;
        int contentType;
        int sortOrder;
        string navigateUrl;
        string description;
        string keyWords;
        string remType;
        string sortType;
        int pageId;
        /// <summary>
        /// Own extension ID. The ExtendId getter uses it only when it is zero or more, and Extended
        /// tests it directly.
        /// </summary>
        int extendId;
        /// <summary>
        /// Cache for ChannelPagePath. Null means not yet computed, and nothing resets it.
        /// </summary>
        string channelPagePath = null;
        /// <summary>
        /// Parameters from Channels.GetParams, loaded on the first read of Params.
        /// </summary>
        List<ChannelParameter> Attributes;
        /// <summary>
        /// Set once LoadParams has copied the parameters into the indexer, so repeated calls do
        /// nothing.
        /// </summary>
        bool isloadParams;

        /// <summary>
        /// 栏目ID
        /// </summary>
        [PropertyAttribute(true, true, "")]
        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }
        /// <summary>
        /// 父栏目ID
        /// </summary>
        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }
        /// <summary>
        /// 栏目代码
        /// </summary>
        public string ChannelCode
        {
            get { return channelCode; }
            set { channelCode = value; }
        }
        /// <summary>
        /// 栏目名称
        /// </summary>
        public string ChannelName
        {
            get { return channelName; }
            set { channelName = value; }
        }
        /// <summary>
        /// 栏目描述
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        /// <summary>
        /// 栏目模版
        /// </summary>
        public string ChannelTemplate
        {
            get { return channelTemplate; }
            set { channelTemplate = value; }
        }
        /// <summary>
        /// 栏目页名称
        /// </summary>
        public string ChannelPage
        {
            // Null or empty falls back to "index.html" without storing it, so the field itself
            // stays empty.
            get {
                if (!string.IsNullOrEmpty(channelPage))
                    return channelPage;
                else 
                    return "index.html"; 
            }
            set{channelPage=value;}
        }
        /// <summary>
        /// 是否仅允许生成单个频道页面
        /// </summary>
        public bool OnlyIndex
        {
            get { return onlyIndex; }
            set { onlyIndex = value; }
        }
        /// <summary>
        /// 栏目图片地址
        /// </summary>
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public int Display
        {
            get { return display; }
            set { display = value; }
        }
        public int ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        /// <summary>
        /// 排序
        /// </summary>
        public int SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// 关键词
        /// </summary>
        public string KeyWords
        {
            get { return keyWords; }
            set { keyWords = value; }
        }
        /// <summary>
        /// 链接地址
        /// </summary>
        public string NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }
        /// <summary>
        /// 审核级别
        /// </summary>
        public int Approval
        {
            get { return approval; }
            set { approval = value; }
        }
        /// <summary>
        /// 渲染页面
        /// </summary>
        public int PageId
        {
            get { return pageId; }
            set { pageId = value; }
        }
        public int ExtendId
        {
            get
            {
                // A value of 0 or more is this channel's own; a negative value defers to the
                // parent's. Example: extendId -1 with parent 5 returns channel 5's ExtendId, which
                // may itself climb further.
                if (extendId >= 0) return extendId;
                return this.ParentExtendId;
            }
            set { extendId = value; }
        }
        /// <summary>
        /// 遍历的方式
        /// </summary>
        public string RemType
        {
            get { return remType; }
            set { remType = value; }
        }
        /// <summary>
        /// 排序的方式
        /// </summary>
        public string SortType
        {
            get { return sortType; }
            set { sortType = value; }
        }
        /// <summary>
        /// 内容扩展名,默认为"html"
        /// </summary>
        public string Extension
        {
            get
            {
                // Stores "html" into the field on the first read of an empty value, so later reads
                // see it as set.
                if (string.IsNullOrEmpty(extension)) extension = "html";
                return extension;
            }
            set 
            { extension = value;
            // Strips every leading dot, so ".html" and "..html" both store "html". Null passes
            // through, and the getter later turns it into "html".
            if (extension != null)
               while (extension.StartsWith("."))
                   extension = extension.Substring(1);
            }
        }
        /// <summary>
        /// 内容生成路径,此路径必须以/头, "{yyyyMM}"是特殊约定变量
        /// </summary>
        public string ContentPath
        {
            get {
                // Without a ChannelCode no path is built and nothing is cached.
                if (ChannelCode == null)
                    return "";
                // The default is the channel path plus "/{yyyyMM}/". It is cached in the field, so
                // it does not follow later path changes.
                if (string.IsNullOrEmpty(contentPath))
                    contentPath = Channels.ChannelPath(this) + ("/{yyyyMM}/");
                return contentPath;
            }
            set
            {
                // Null or empty input is ignored and the old value is kept.
                if (string.IsNullOrEmpty(value))
                    return;
                // Normalises to forward slashes with one leading slash, one trailing slash and no
                // doubled slashes; for example a\b//c becomes "/a/b/c/".
                string url = value.Replace("\\", "/");
                //去掉 "//"
                while (url.IndexOf("//") > -1)
                   url= url.Replace("//", "/");
                if (url[0] != '/')
                    url = "/" + url;
                if (!url.EndsWith("/"))
                    url = url + "/";
                contentPath = url;
            }
        }
        /// <summary>
        /// 内容模板
        /// </summary>
        public string ContentTemplate
        {
            get {
                // A single-page channel with a page ID takes its template from the side page. If
                // GetPage returns null, the resulting exception is swallowed and the channel's own
                // or inherited template is used.
                if (this.OnlyIndex && this.PageId>-1)
                {
                    try
                    {
                        return this.GetPage().Template;
                    }
                    catch { }
                }
                // An empty template is copied from the parent, whose getter may in turn climb
                // further, and the result is kept in the field.
                if (string.IsNullOrEmpty(contentTemplate) && ParentId > 0)
                {
                    Channel ch = Channels.GetChannel(ParentId);
                    contentTemplate = ch.ContentTemplate;
                }
                return contentTemplate; 
            }
            set { contentTemplate = value; }
        }
        /// <summary>
        /// 父栏目的扩展ID，如果父栏目没有扩展，返回-1
        /// </summary>
        int ParentExtendId
        {
            get
            {
                // The parent is consulted only when parentId is positive and channelId is
                // negative. Every other case, and a parent that cannot be found, gives -1.
                if (this.parentId > 0 && this.channelId<0)
                {
                    Channel ch = Channels.GetChannel(this.parentId);
                    if (ch == null) return -1;
                    return ch.ExtendId;
                }
                return -1;
            }
        }
        /// <summary>
        /// 栏目频道页路径
        /// </summary>
        public string ChannelPagePath
        {
            get {
                // Built and cached on the first read; unlike IndexPage it ignores the AspxPage
                // setting.
                if (channelPagePath==null)
                    channelPagePath = Channels.ChannelPath(this) + "/" + this.ChannelPage;
                return channelPagePath;
            }
        }
        /// <summary>
        /// 表示特殊URL生成方式
        /// <para>可以是类似 http://{0}.baidu.com/ </para>
        /// <para>也可以是类似 http://news.baidu.com/c{0}.htm </para>
        /// <para>{0}会被替换为栏目ID</para>
        /// <para>NavigateUrl内包含{x}变量为{0}来替换出ChannelId</para>
        /// </summary>
        public string FormatUrl
        {
            get {
                // A NavigateUrl that parses to a positive number is read as another channel's ID,
                // and that channel's Url is returned.
                int navChId = TypeParse.ToInt(NavigateUrl);//不为0则表示NavigateUrl为栏目ID
                if (navChId > 0)
                {
                    // Pointing at itself clears the stored NavigateUrl before calling Url. With it
                    // cleared, OriginalUrl no longer routes back into FormatUrl, so the call does
                    // not recurse.
                    if (navChId == this.channelId)
                    {
                       NavigateUrl = "";
                       return Url;
                    }
                    Channel ch = Channels.GetChannel(navChId);
                    if (ch != null)
                    {
                        return ch.Url;
                    }
                }
                // Otherwise NavigateUrl is a format string with {0} as ChannelId: "/c{0}.htm" for
                // channel 7 gives "/c7.htm". A channel number that cannot be found falls through
                // to here as plain text, and an empty NavigateUrl yields "".
                string url = "";
                if (!string.IsNullOrEmpty(NavigateUrl))
                {
                    url = string.Format(NavigateUrl, ChannelId);
                }
                return url;
            }
        }
        /// <summary>
        /// 获得页面URL
        /// </summary>
        /// <param name="sortid"></param>
        /// <param name="adminid"></param>
        /// <param name="tempIndex">指定模版id,表示用指定模版生成页面</param>
        /// <returns></returns>
        public string PageUrl(string sortid,string adminid,string tempIndex)
        {
            // Starts from Url, which may already lack the index file name. containerPage puts
            // ChannelPage back when url ends in a slash, so there is a file name to rewrite.
            string url = this.Url;
            string containerPage = url;
            // Records whether Url ended in a slash. In that case the final branch appends only the
            // sortid x adminid folder, so "/news/" with sortid 3 and adminid 2 gives "/news/3x2/".
            bool endsWithSlash;
            if (endsWithSlash=url.EndsWith("/"))
            {
                containerPage += this.ChannelPage;
            }

            // Dynamic pages carry template, sort and admin in the file name: "/list-7.aspx" with
            // tempIndex "0", sortid "3" and adminid "2" gives "/list-7-0-3-2.aspx". The
            // replacement of ".aspx" is case-sensitive even though this test is not.
            if (containerPage.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
            {
                return containerPage.Replace(".aspx", "-" + tempIndex + "-" + sortid + "-" + adminid + ".aspx");
            }
            else
                if (TypeParse.ToInt(tempIndex,0) > 0)//指定模版
                {
                    // With a positive template index, the file moves into a sortid x adminid
                    // folder and gets the index before each dot: "/news/index.html" with sortid 3,
                    // adminid 2 and tempIndex 4 becomes "/news/3x2/index4.html".
                    string fileName = System.IO.Path.GetFileName(containerPage);
                    string newfilename = sortid + "x" + adminid + "/" + fileName;
                    newfilename = newfilename.Replace(".", tempIndex + ".");
                    return containerPage.Replace(fileName, newfilename);
                }
                else
                    return url + sortid + "x" + adminid + "/" + (endsWithSlash? "" : this.channelPage);
        }
        /// <summary>
        /// 获得频道地址，与 OriginalUrl不同在于，如果频道页是默认文档(index.html等)，此地址会省略文件名，而OriginalUrl获得的是完整的文件路径。不论绝对路径或相对路径。
        /// </summary>
        public string Url
        {
            get {
                string url = OriginalUrl;
                string fileNameNoEx = Path.GetFileNameWithoutExtension(url);
                if (!string.IsNullOrEmpty(fileNameNoEx))
                {
                    // If the file name without extension is "index" or "default" in any case,
                    // everything after the last slash is dropped: "/news/index.html" becomes
                    // "/news/".
                    if (fileNameNoEx.ToLower()== "index" || fileNameNoEx.ToLower() == "default")
                        url = url.Substring(0, url.LastIndexOf('/') + 1);//把文件名省略
                }
                return url;
            }
        }

        /// <summary>
        /// 获得原始URL地址，可能是绝对路径或相对路径。
        /// </summary>
        public string OriginalUrl
        {
            get {
                #region 栏目URL计算逻辑
                // Reads SiteConfig on each call; nothing in this getter is cached.
                SiteConfig config = SiteConfig.GetConfig();
                string page = "";
                if (config.AspxPage)
                {
                    // In dynamic-page mode a NavigateUrl other than the channel's own ID wins.
                    // Next, channels with a negative content type and a template map to a page
                    // URL, and all others to a list URL by ID.
                    if (!string.IsNullOrEmpty(NavigateUrl) && NavigateUrl != this.ChannelId.ToString())
                    {
                        page = this.FormatUrl;
                    }
                    else if (this.contentType < 0 && !string.IsNullOrEmpty(this.ChannelTemplate))//自由频道
                    {
                        // Only the first comma-separated template is used. Dots become "||" and
                        // slashes "|", so "tpl/about.html" gives "/page-tpl|about||html.aspx".
                        string tmp = this.ChannelTemplate.Split(',')[0];
                        page = "/page-" + tmp.Replace(".", "||").Replace("/", "|")  +  ".aspx";
                    }
                    else
                   {
                        page = string.Format ( "/list-{0}.aspx", ChannelId);
                    }
                }
                else if (this.UrlStyle == 0)//没有自定义外部连接，UrlStyle==0
                {
                    // A single-page channel whose side page loads returns that page's resolved
                    // file name at once, skipping the domain or SiteUrl prefix below.
                    if (this.OnlyIndex)//如果是单个首页且此首页有自定义文件名
                    {
                        Sidepage p = this.GetPage();
                        if (p != null)
                        {
                            return Urls.ResolveUrl(p.FileName);
                        }
                    }
                    if (config.AbsolutePath)//绝对路径
                    {
                        page = Channels.DomainChannelPath(this);
                    }
                    else//相对路径
                    {
                        page = Channels.ChannelPath(this);
                    }
                    // Adds a separating slash unless ChannelPage already starts with one.
                    if (!this.ChannelPage.StartsWith("/"))
                        page += "/";
                    page += this.ChannelPage;
                }
                else //有自定义外部连接 UrlStyle>0
                {
                    // UrlStyle 1 or 2 means NavigateUrl is set, so the address comes from
                    // FormatUrl.
                    page = this.FormatUrl;
                }
                #endregion
                // Relative results are prefixed with the channel's domain in absolute-path mode,
                // otherwise with SiteUrl; absolute URLs pass through unchanged.
                if (!StringHelper.IsAbsoluteUrl(page))
                {
                    if (config.AbsolutePath)//绝对路径
                    {
                        page = Channels.GetDomain(this) + page;
                    }
                    else
                        page = config.SiteUrl + page;
                }
                return page;
            }
        }
        /// <summary>
        /// 频道连接类型
        /// 0:生成的文件
        /// 1:站点内部链接
        /// 2:外部链接
        /// </summary>
        public int UrlStyle
        {
            get {
                int type = 0;
                if (!string.IsNullOrEmpty(NavigateUrl))
                {
                    type = 1;
                    if (StringHelper.IsAbsoluteUrl(NavigateUrl) && NavigateUrl.Replace("//", "").IndexOf('/') < 0)
                        type = 2;
                }
                return type;
            }
        }
        /// <summary>
        /// 是否有扩展
        /// </summary>
        public bool Extended
        {
            // Tests the stored field, so a channel that only inherits a parent's ExtendId reports
            // false.
            get { return this.extendId > -1; }
        }

        /// <summary>
        /// 参数集合,以键值对为值
        /// </summary>
        public List<ChannelParameter> Params
        {
            get
            {
                // Loaded once per instance from Channels.GetParams. A null result leaves the field
                // null, and the next read queries again.
                if (Attributes == null)
                    Attributes = Channels.GetParams(ChannelId);
                return Attributes;
            }
        }
        /// <summary>
        /// 加载参数
        /// </summary>
        public void LoadParams()
        {
            // Runs once per instance. Each parameter is assigned to the base indexer under its
            // ParamCode, in list order.
            if (isloadParams)
                return;
            foreach (ChannelParameter cp in Params)
            {
                this[cp.ParamCode] = cp.ParamValue;
            }
            isloadParams = true;
        }

        /// <summary>
        /// 获得参数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ChannelParameter Param(string name)
        {
            // Linear search with an exact, case-sensitive comparison. The first match is returned,
            // or null when none matches.
            foreach (ChannelParameter p in Params)
            {
                if (p.ParamCode == name)
                    return p;
            }
            return null;
        }
        /// <summary>
        /// 内容类型代码
        /// </summary>
        public string ContentTypeCode
        {
            get {
                // Maps the numeric ContentType to its plugin code through ContentConfig, or ""
                // when the lookup returns null.
                PluginItem item = ContentConfig.GetConfig().Get(this.ContentType);
                if (item != null)
                    return item.Code;
                return "";
            }
        }

        /// <summary>
        /// 子栏目
        /// </summary>
        public List<Channel> Childs
        {
            get
            {
                // Not cached: each read asks Channels for the visible children of this ID.
                return Channels.GetChannels(this.ChannelId,DisplayStyle.Visible);
            }
        }
        Channel _parent;

        /// <summary>
        /// 父栏目
        /// </summary>
        public Channel Parent
        {
            get
            {
                // Looked up once when parentId is positive; a channel without a positive parentId
                // gets null.
                if (_parent == null && parentId > 0)
                   _parent= Channels.GetChannel(parentId);
                return _parent;
            }
        }
        /// <summary>
        /// 获得父级列表
        /// </summary>
        public Channel[] Parents
        {
            // Not cached; each read asks Channels for the list again.
            get { return Channels.GetParentList(this); }
        }
        /// <summary>
        /// 获得子栏目
        /// </summary>
        public List<IChannel> GetChilds
        {
            get
            {
                // Copies the visible children into a new list typed by the interface, querying
                // again on each read.
                List<Channel> c = this.Childs;
                List<IChannel> list = new List<IChannel>();
                foreach (Channel ce in c)
                {
                    list.Add(ce);
                }
                return list;
            }
        }
        
        Sidepage page;

        /// <summary>
        /// 获得渲染单页
        /// </summary>
        /// <returns></returns>
        public Sidepage GetPage()
        {
            // Returns null unless the channel is single-page, has a page ID of 0 or more and a
            // ChannelId of at least 1. A loaded page is cached.
            if (!this.OnlyIndex||this.pageId<0 || this.ChannelId<1)
                return null;
            if (page == null)
                this.page =Channels.GetSidepage(this.pageId);
            return page;
        }

        ChildContent cct;
        /// <summary>
        /// 获得子栏目单页
        /// </summary>
        /// <returns></returns>
        public ChildContent GetChildContent()
        {
            // Cached once found. A null result is not cached, so a channel without child content
            // queries on every call, HasChildContent included.
            if (cct == null)
                this.cct = Channels.GetChildContent(this.ChannelId); 
            return cct;
        }
        /// <summary>
        /// 是否有子栏目内容
        /// </summary>
        public bool HasChildContent
        {
            get { return GetChildContent() != null; }
        }
        ChannelStatistical statis;
        /// <summary>
        /// 内容统计数据
        /// </summary>
        public ChannelStatistical ContentCount
        {
            get
            {
                // Statistics are fetched once per instance and never refreshed.
                if (this.statis == null)
                    this.statis = ContentDataProvider.Instance().ToCount(this.channelId);
                return this.statis;
            }
        }
        /// <summary>
        /// 根据分类查询内容统计数据
        /// </summary>
        /// <param name="sortid">分类ID，如果为0,返回全部内容</param>
        /// <returns></returns>
        public int Count(string sortid)
        {
            // A sortid that converts to 0 returns the cached TotalAllow count. Any other value
            // runs a content query filtered to this channel and that sort, and only its TotalCount
            // is read.
            int sid = TypeParse.ToInt(sortid,0);
            if (sid == 0)
            {
                return this.ContentCount.TotalAllow;
            }
            else
            {
                ObjectSet set = Accessor.GetContents(this.ContentTypeCode, -1, new int[] { this.channelId }, new int[] {}, sid, DateTime.MinValue, DateTime.MinValue, 1, 1, new SortOrder());
                return set.TotalCount;
            }
        }
        string _remtype;
        /// <summary>
        /// 遍历的方式
        /// </summary>
        public string GetRemType
        {
            get
            {
                if (_remtype == null)
                {
                    // Walks up the parents until a non-empty RemType is found or a channel without
                    // a positive parent is reached, then caches the result. A null result stays
                    // uncached and is recomputed on the next read.
                    _remtype = this.remType;
                    Channel ch = this;
                    while (string.IsNullOrEmpty(_remtype) && ch.ParentId > 0)
                    {
                        ch = Channels.GetChannel(ch.ParentId);
                        _remtype = ch.RemType;
                    }
                }
                return _remtype;
            }
        }

        string _sorttype;
        /// <summary>
        /// 排序的方式
        /// </summary>
        public string GetSortType
        {
            get 
            {
                if (_sorttype == null)
                {
                    // Same walk as GetRemType, over SortType: the nearest non-empty value up the
                    // chain is cached, and a null result is recomputed on the next read.
                    _sorttype = sortType;
                    Channel ch = this;
                    while (string.IsNullOrEmpty(_sorttype) && ch.ParentId > 0)
                    {
                        ch = Channels.GetChannel(ch.ParentId);
                        _sorttype = ch.SortType;
                    }
                }
                return _sorttype;
            }
        }
        /// <summary>
        /// 模版文件名
        /// </summary>
        public string Template
        {
            get { return this.ChannelTemplate; }
        }
        /// <summary>
        /// 栏目首页文件名
        /// </summary>
        public string IndexPage
        {
            get {
                // Unlike OriginalUrl, this ignores NavigateUrl and single pages and adds no domain
                // or SiteUrl.
                SiteConfig config = SiteConfig.GetConfig();
                if (config.AspxPage)
                {
                    return  string.Format( "/list-{0}.aspx", ChannelId);
                }
                else
                    return Channels.ChannelPath(this) +"/" + this.ChannelPage;
            }
        }
        
    }
}

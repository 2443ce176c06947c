/*
 * Models one portal channel and renders its static pages from templates. Its paths come from
 * ChannelManager.ChannelPath, which joins the codes of the channel and its ancestors.
 * BuildChannelPage and BuildContentPage follow the same path: resolve a template, give it channel
 * values, the channel's parameters and the caller's values as attributes, then parse and save one
 * file per page index until the template reports no more pages. Several getters fill their backing
 * field on first read. ChannelManager hands out shared cached instances, so those stored values
 * last until the channel list is reloaded.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Meta.Web;
using Meta;
using System;
using ChannelParameter = Meta.Contents.ChannelParameter;

namespace Meta.Portal.Channels
{
    public class Channel
    {
        //定义属性
        int channelId;
        int parentId;
        string channelCode;
        string channelName;
        string description;
        string contentTemplate;
        string contentPath;
        string extension;
        string channelTemplate;
        string channelPage;
        int pageCount;
        string imageUrl;
        /// <summary>
        /// Defaults to DisplayStyle.Visible (1), so a new channel passes the visible-only filter
        /// that Childs uses.
        /// </summary>
        int display = (int)DisplayStyle.Visible;
        int contentType;
        int sortOrder;
        string navigateUrl;
        string channelMetaDescription;
        string channelMetaKeyWord;
        NameValueCollection customProperties = new NameValueCollection();
        /// <summary>
        /// Channel parameters, loaded on the first read of Params and kept for the life of this
        /// instance.
        /// </summary>
        List<ChannelParameter> Attributes;
        /// <summary>
        /// Names are lowercased on both get and set, so any casing of a name reaches the same
        /// entry; a null name throws on ToLower.
        /// </summary>
        public string this[string name]
        {
            get { return customProperties[name.ToLower()]; }
            set { customProperties[name.ToLower()] = value; }
        }

        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }
        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }
        public string ChannelCode
        {
            get { return channelCode; }
            set { channelCode = value; }
        }
        public string ChannelName
        {
            get { return channelName; }
            set { channelName = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string ChannelTemplate
        {
            get { return channelTemplate; }
            set { channelTemplate = value; }
        }
        /// <summary>
        /// Falls back to index.html when unset, so ChannelPagePath and BuildChannelPage always get
        /// a file name.
        /// </summary>
        public string ChannelPage
        {
            get
            {
                if (!string.IsNullOrEmpty(channelPage))
                    return channelPage;

                return "index.html";
            }
            set { channelPage = value; }
        }
        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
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
        public int SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
        public string ChannelMetaDescription
        {
            get { return channelMetaDescription; }
            set { channelMetaDescription = value; }
        }
        public string ChannelMetaKeyWord
        {
            get { return channelMetaKeyWord; }
            set { channelMetaKeyWord = value; }
        }

        /// <summary>
        /// 栏目页的永久链接
        /// params:channelId
        /// </summary>
        public string NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }
        /// <summary>
        /// An empty value is replaced by "html" and stored, so later reads skip the check; the
        /// value has no leading dot, and callers add it.
        /// </summary>
        public string Extension
        {
            get
            {
                if (string.IsNullOrEmpty(extension))
                {
                    extension = "html";
                }

                return extension;
            }
            set { extension = value; }
        }
        /// <summary>
        /// Returns an empty string while ChannelCode is null. Otherwise an unset path defaults to
        /// the channel path plus a year_month folder and is stored on first read. For example, code
        /// news under a root channel site gives "/site/news/{year}_{month}/", and IO.FormatFileName
        /// fills the tokens at build time.
        /// </summary>
        public string ContentPath
        {
            get
            {
                if (ChannelCode == null)
                    return "";

                if (string.IsNullOrEmpty(contentPath))
                {
                    contentPath = ChannelManager.ChannelPath(this) + "/{year}_{month}/";
                }

                return contentPath;
            }
            set { contentPath = value; }
        }
        /// <summary>
        /// When empty and the channel has a parent, takes the parent's ContentTemplate, which may
        /// in turn come from that parent's own parent, and stores it. BuildContentPage reads the
        /// field, so an inherited value reaches it only after this getter has run.
        /// </summary>
        public string ContentTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(contentTemplate) && ParentId > 0)
                {
                    Channel ch = ChannelManager.GetChannel(ParentId);
                    contentTemplate = ch.ContentTemplate;
                }

                return contentTemplate;
            }
            set { contentTemplate = value; }
        }
        /// <summary>
        /// Fetched once per instance through ChannelManager.GetParams; if that returns null, each
        /// read queries again.
        /// </summary>
        public List<ChannelParameter> Params
        {
            get
            {
                if (Attributes == null)
                {
                    Attributes = ChannelManager.GetParams(ChannelId);
                }

                return Attributes;
            }
        }
        string channelPagePath;
        /// <summary>
        /// Computed once and kept, e.g. "/site/news/index.html"; later changes to ChannelCode,
        /// ChannelPage or the parent chain are not reflected.
        /// </summary>
        public string ChannelPagePath
        {
            get
            {
                if (channelPagePath == null)
                {
                    channelPagePath = ChannelManager.ChannelPath(this) + "/" + ChannelPage;
                }

                return channelPagePath;
            }
        }
        public string Url
        {
            get
            {
                string u = "";
                if (!string.IsNullOrEmpty(NavigateUrl))
                {
                    // NavigateUrl is a format pattern with ChannelId as {0}; e.g.
                    // "/list.aspx?id={0}" for channel 7 gives "/list.aspx?id=7".
                    u = string.Format(NavigateUrl, ChannelId);
                }
                else
                {
                    u = ChannelPagePath;
                }
                // A relative result gets the host prefix only when PageHelper.AbsoluteUrl is set;
                // an absolute NavigateUrl is returned unchanged.
                if (!Utils.IsAbsoluteUrl(u) && PageHelper.AbsoluteUrl)
                {
                    u = MContext.Current.HostPath + u;
                }

                return u;
            }
        }

        /// <summary>
        /// 编译页面
        /// </summary>
        /// <param name="tempLate"></param>
        /// <returns></returns>
        public static bool BuildPage(string tempLate)
        {
            // The shorter overloads default to the root index.html, an empty attribute set and no
            // extra interpreters.
            return BuildPage(tempLate, "/index.html", new NameValueCollection(), null);
        }
        /// <summary>
        /// 编译页面
        /// </summary>
        /// <param name="tempLate"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool BuildPage(string tempLate, string fileName)
        {
            return BuildPage(tempLate, fileName, new NameValueCollection(), null);
        }
        /// <summary>
        /// 编译页面
        /// </summary>
        /// <param name="tempLate"></param>
        /// <param name="fileName"></param>
        /// <param name="parems"></param>
        public static bool BuildPage(string tempLate, string fileName, NameValueCollection parems)
        {
            return BuildPage(tempLate, fileName, parems, null);
        }
        /// <summary>
        /// 编译页面
        /// </summary>
        /// <param name="tempLate"></param>
        /// <param name="fileName"></param>
        /// <param name="parems"></param>
        /// <param name="creaters"></param>
        public static bool BuildPage(string tempLate, string fileName, NameValueCollection parems, IInterpretCreater[] creaters)
        {
            Template template = new Template(PageHelper.ResolveUrl(tempLate));

            // Caller values become template attributes before parsing; a null collection throws in
            // this foreach.
            foreach (string key in parems)
            {
                template.Attributes.Add(key, parems[key]);
            }
            try
            {
                // The first Parse uses the template's own interpreters; a second pass runs with
                // the extra creaters only when they are given.
                template.Parse();
                if (creaters != null)
                {
                    template.Parse(creaters);
                }
                template.Save(fileName);
            }
            catch (Exception e)
            {
                throw e;
            }

            // True only means nothing threw; the result of Save is not checked here.
            return true;
        }
        /// <summary>
        /// 编译栏目
        /// </summary>
        public bool BuildChannelPage()
        {
            return BuildChannelPage(new NameValueCollection(), null);
        }
        /// <summary>
        /// 编译栏目
        /// </summary>
        /// <param name="parems"></param>
        public bool BuildChannelPage(NameValueCollection parems)
        {
            return BuildChannelPage(parems, null);
        }
        /// <summary>
        /// 编译栏目
        /// </summary>
        /// <param name="parems"></param>
        public bool BuildChannelPage(NameValueCollection parems, IInterpretCreater[] creaters)
        {
            // Reads the channelTemplate field directly; unlike the content template, it has no
            // inheritance from the parent.
            if (string.IsNullOrEmpty(channelTemplate))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ChannelPage))
            {
                return false;
            }

            try
            {
                //处理模板文件
                Template template = new Template(PageHelper.ResolveUrl(channelTemplate));
                // Attributes are added in this order: the fixed channel values, then the channel
                // parameters, then the caller's values.
                template.Attributes.Add("channelId", ChannelId.ToString());
                template.Attributes.Add("ContentType", ContentType.ToString());
                template.Attributes.Add("ChannelMetaDescription", ChannelMetaDescription);
                template.Attributes.Add("ChannelMetaKeyWord", ChannelMetaKeyWord);

                foreach (ChannelParameter param in Params)
                {
                    template.Attributes.Add(param.ParamCode, param.ParamValue);
                }
                if (parems != null)
                {
                    foreach (string key in parems)
                    {
                        template.Attributes.Add(key, parems[key]);
                    }
                }
                string page = ChannelPage;
                // s is the page's extension with its dot, e.g. ".html".
                string s = Path.GetExtension(ChannelPage);
                // The first pass runs while PageIndex is 1; further passes run while the template
                // reports HasMorePages after the previous pass.
                while (template.PageIndex == 1 || template.HasMorePages)
                {
                    if (template.PageIndex > 1)
                    {
                        // Later pages insert the index before the extension: index.html with
                        // PageIndex 2 gives index2.html.
                        page = ChannelPage.Replace(s, template.PageIndex.ToString()) + s;
                    }
                    // A {0} in the page name is also filled with the page index, and the channel
                    // path is prepended.
                    string fn = ChannelManager.ChannelPath(this) + "/" + string.Format(page, template.PageIndex);

                    template.Parse();
                    if (creaters != null)
                    {
                        template.Parse(creaters);
                    }
                    template.Save(fn);

                    // Advancing PageIndex is what ends the loop, since the PageIndex == 1 test no
                    // longer holds after the first pass.
                    template.PageIndex += 1;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return true;
        }

        /// <summary>
        /// 编译详细内容页面
        /// </summary>
        public bool BuildContentPage(IContent content)
        {
            return BuildContentPage(new NameValueCollection(), null, content);
        }
        /// <summary>
        /// 编译详细内容页面
        /// </summary>
        /// <param name="parems"></param>
        public bool BuildContentPage(NameValueCollection parems, IInterpretCreater[] creaters, IContent content)
        {
            if (string.IsNullOrEmpty(contentTemplate))
            {
                return false;
            }

            int buildIndex = 0;
            // contentTemplate may list several templates separated by commas. Each non-empty entry
            // writes its own set of files, and buildIndex counts only those entries, so empty
            // entries do not shift file names.
            string[] templates = contentTemplate.Split(new char[] { ',' });
            for (int i = 0; i < templates.Length; i++)
            {
                string template = templates[i];
                if (string.IsNullOrEmpty(template))
                {
                    continue;
                }

                // Each template gets its own Template object and its own attribute set, in the
                // same order as BuildChannelPage but led by the content ID.
                Template tpl = new Template(PageHelper.ResolveUrl(template));
                tpl.Attributes.Add("ID", content.ID.ToString());
                tpl.Attributes.Add("channelId", ChannelId.ToString());
                tpl.Attributes.Add("ContentType", ContentType.ToString());

                foreach (ChannelParameter param in Params)
                {
                    tpl.Attributes.Add(param.ParamCode, param.ParamValue);
                }
                if (parems != null)
                {
                    foreach (string key in parems)
                    {
                        tpl.Attributes.Add(key, parems[key]);
                    }
                }
                try
                {
                    // ContentPath's date tokens are filled from the current time, and a slash is
                    // appended when the path lacks one.
                    string fullPath = IO.FormatFileName(ContentPath);

                    fullPath = ContentPath.EndsWith("/") ? fullPath : fullPath + "/";
                    // An existing PageUrl is reused as the file name; otherwise the name is the
                    // folder plus PageName and Extension.
                    string fileUrl = string.IsNullOrEmpty(content.PageUrl) ? fullPath + content.PageName + "." + Extension : content.PageUrl;
                    // Templates after the first insert buildIndex before the extension: with
                    // PageName 123 and Extension html, the second template writes 1231.html.
                    if (buildIndex > 0)
                    {
                        fileUrl = fileUrl.Replace("." + Extension, buildIndex.ToString() + "." + Extension);
                    }

                    // __pageurl holds the first page's file name for every page that this template
                    // produces.
                    tpl.Attributes["__pageurl"] = fileUrl;
                    while (tpl.PageIndex == 1 || tpl.HasMorePages)
                    {
                        string fn = fileUrl;
                        if (tpl.PageIndex > 1)
                        {
                            // Pages after the first put the index before every dot in the path:
                            // 123.html with PageIndex 2 gives 1232.html.
                            fn = fileUrl.Replace(".", tpl.PageIndex.ToString() + ".");
                        }

                        tpl.Parse();
                        if (creaters != null)
                        {
                            tpl.Parse(creaters);
                        }
                        // The first successful save sets an empty PageUrl to that file, so later
                        // templates in the list derive their names from it and the caller sees the
                        // saved location. A failed save returns false and skips the remaining
                        // pages and templates.
                        if (tpl.Save(fn))
                        {
                            if (string.IsNullOrEmpty(content.PageUrl))
                            {
                                content.PageUrl = fn;
                            }
                        }
                        else
                        {
                            return false;
                        }

                        tpl.PageIndex += 1;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                buildIndex++;
            }

            return true;
        }

        /// <summary>
        /// Recomputed on each read from the cached list: direct children whose Display equals
        /// Visible.
        /// </summary>
        public List<Channel> Childs
        {
            get { return ChannelManager.GetChannels(ChannelId, DisplayStyle.Visible); }
        }
    }
}

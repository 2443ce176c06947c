/*
 * Renders templates into static files for content pages, channel index pages and free-standing
 * pages. Each public entry builds a Template through CreateTemplate, which copies the current
 * data's readable and writable properties, the channel parameters and the context into the
 * template attributes. It then loops page by page through Save, which renders, notifies the
 * Watcher when watching is enabled, and writes the file. Pages after the first go to a name with
 * "-p" inserted before the dot by FormatPath. The loop continues only while Save succeeds and the
 * content or rendered template still reports more pages.
 */
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using Meta.Generating;

namespace Meta.Contents
{
    /// <summary>
    /// 用模板生成静态页面: 内容页、栏目页和模板页. 分页时第p页的文件名在点前加 "-p" (与 Pager 标签一致)
    /// </summary>
    public static class Generator
    {
        /// <summary>
        /// 生成内容页. 没有页面地址时按栏目的内容路径({yyyyMM}等为当前时间)、页名和扩展名生成并存回 PageUrl;
        /// 栏目有多个内容模板时, 第i个模板的页面在扩展名前加 i
        /// </summary>
        public static void GeneratContentPage(Content ct)
        {
            Channel cn = ct.Channel;
            // Nothing is generated for content that has no channel, or whose channel has no
            // content template.
            if (cn == null || string.IsNullOrEmpty(cn.ContentTemplate))
                return;
            // The address is built only once and written back to the content, so later runs reuse
            // the stored PageUrl instead of building a new one.
            if (string.IsNullOrEmpty(ct.PageUrl))
            {
                string name = ct.PageName;
                // A page name without a dot gets the channel's extension, e.g. "news1" with
                // extension "html" becomes "news1.html"; a name that already has a dot is kept as
                // is.
                if (name.IndexOf('.') < 0)
                    name += "." + cn.Extension;
                ct.PageUrl = Meta.Generating.IO.FormatFileName(cn.ContentPath) + name;
            }
            // Each comma-separated template writes its own file: index 0 uses PageUrl itself and
            // index i inserts i before the dot, so a second template for /a/x.html writes
            // /a/x1.html. Empty entries are skipped but still use up their index.
            string[] templates = cn.ContentTemplate.Split(',');
            for (int i = 0; i < templates.Length; i++)
            {
                if (string.IsNullOrEmpty(templates[i]))
                    continue;
                string file = i == 0 ? ct.PageUrl : FormatPath(ct.PageUrl, i.ToString());
                int pageIndex = 1;
                bool more;
                do
                {
                    // The content is told which page is being built before the template is created
                    // from it.
                    ct.PageIndex = pageIndex;
                    Template t = CreateTemplate(templates[i], ct, cn.Params, null);
                    t.PageIndex = pageIndex;
                    t.Attributes["__pageurl"] = file;
                    t.Attributes["contenttype"] = ct.ContentType;
                    // pagecount and pageall both receive the content's page count, and are set
                    // only when the content has more pages.
                    if (ct.HasMorePages)
                    {
                        t.Attributes["pagecount"] = ct.PageCount.ToString();
                        t.Attributes["pageall"] = ct.PageCount.ToString();
                    }
                    // Unlike the other loops, this one is driven by the content's PageCount rather
                    // than the template's HasMorePages, and a failed Save stops it. With PageCount
                    // 3 it writes x.html, x-2.html and x-3.html.
                    more = Save(t, file, pageIndex) && pageIndex < ct.PageCount;
                    pageIndex++;
                } while (more);
            }
        }

        /// <summary>
        /// 生成栏目(或专题)首页
        /// </summary>
        public static void GeneratChannelPage(IChannel cn)
        {
            GeneratChannelPage(cn, null);
        }

        /// <summary>
        /// 生成栏目(或专题)首页, context 的值加入模板属性; 其中 __filename 为页面地址, 默认为栏目的 IndexPage
        /// </summary>
        public static void GeneratChannelPage(IChannel cn, NameValueCollection context)
        {
            if (string.IsNullOrEmpty(cn.Template))
                return;
            // Only the first entry of a comma-separated template list is used for the channel
            // page.
            string template = cn.Template.Split(',')[0];
            // A null context or an empty __filename falls back to the channel's IndexPage.
            string file = context != null && !string.IsNullOrEmpty(context["__filename"]) ? context["__filename"] : cn.IndexPage;
            int pageIndex = 1;
            bool more;
            do
            {
                Template t = CreateTemplate(template, cn, cn.Params, context);
                t.Attributes["channelid"] = cn.ChannelId.ToString();
                t.PageIndex = pageIndex;
                t.Attributes["__pageurl"] = file;
                // HasMorePages is read after Save has rendered the page, so tags evaluated during
                // rendering, such as Rels, decide whether another page follows.
                more = Save(t, file, pageIndex) && t.HasMorePages;
                pageIndex++;
            } while (more);
        }

        /// <summary>
        /// 用模板生成页面
        /// </summary>
        public static void GeneratPage(string template, string pageUrl)
        {
            GeneratPage(template, pageUrl, null);
        }

        /// <summary>
        /// 用模板生成页面, data 为模板的当前数据(如会员)
        /// </summary>
        public static void GeneratPage(string template, string pageUrl, object data)
        {
            int pageIndex = 1;
            bool more;
            do
            {
                // A new template is created for every page, so attributes set while rendering one
                // page do not carry over to the next.
                Template t = CreateTemplate(template, data, null, null);
                t.PageIndex = pageIndex;
                t.Attributes["__pageurl"] = pageUrl;
                more = Save(t, pageUrl, pageIndex) && t.HasMorePages;
                pageIndex++;
            } while (more);
        }

        /// <summary>
        /// 模板的当前数据为 data, 其可读写属性、栏目参数和 context 依次加入模板属性
        /// </summary>
        static Template CreateTemplate(string template, object data, System.Collections.Generic.List<ChannelParameter> parameters, NameValueCollection context)
        {
            Template t = new Template(TemplateHelper.ResolveUrl(template));
            // A null data object leaves CurrentData unset and adds no property attributes.
            if (data != null)
            {
                t.CurrentData = data;
                foreach (PropertyInfo p in data.GetType().GetProperties())
                {
                    // Read-only, write-only and indexed properties are skipped, and null values
                    // are not added, so such properties never appear as attributes.
                    if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    {
                        object value = p.GetValue(data, null);
                        if (value != null)
                            t.Attributes.Add(p.Name, value.ToString());
                    }
                }
            }
            // Attributes are added in a fixed order: data properties first, then channel
            // parameters, then context entries.
            if (parameters != null)
            {
                foreach (ChannelParameter param in parameters)
                    t.Attributes.Add(param.ParamCode, param.ParamValue);
            }
            if (context != null)
            {
                foreach (string key in context)
                    t.Attributes.Add(key, context[key]);
            }
            return t;
        }

        /// <summary>
        /// 渲染并保存第 pageIndex 页, 先通知页面监视
        /// </summary>
        static bool Save(Template t, string pageUrl, int pageIndex)
        {
            // Page 1 keeps the address, and page 3 of /a/index.html becomes /a/index-3.html. A
            // path starting with "/" is prefixed with "~" to make it application-relative.
            string file = pageIndex > 1 ? FormatPath(pageUrl, "-" + pageIndex) : pageUrl;
            if (file.StartsWith("/"))
                file = "~" + file;
            // Rendering happens before the watcher is told about the file, so the notification
            // comes just before the write.
            t.Render();
            if (Watcher.EnableWatching)
                Watcher.Instance().BeiginChangeFile(file);
            return t.Save(file);
        }

        /// <summary>
        /// 在文件名的点前插入文字: /a/index.html 加 "-2" 得 /a/index-2.html
        /// </summary>
        static string FormatPath(string url, string insert)
        {
            string fileName = Path.GetFileName(url);
            // Every dot in the file name, not only the last one, receives the insert; the
            // directory part is copied unchanged.
            return url.Substring(0, url.Length - fileName.Length) + fileName.Replace(".", insert + ".");
        }
    }
}

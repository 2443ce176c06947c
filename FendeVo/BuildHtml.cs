/*
 * Turns content items, channels, the home page and template pages into static HTML through
 * Channel's build methods. For a content item, the code resolves the channel when none is given
 * and builds the page. It then writes the item's PageUrl back to storage and indexes the item for
 * search, so the stored URL and the index follow each build. BuildIndex lets the task scheduler
 * regenerate the home page.
 */
using Meta.Tasking;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using FendeVo.Configuration;

namespace FendeVo
{
    /// <summary>
    /// 构建静态网页.
    /// </summary>
    public class BuildHtml
    {
        /// <summary>
        /// Items whose PageUrl is already an absolute URL are left alone: no page is built, stored
        /// or indexed. The PageUrl saved afterwards is whatever the item holds when
        /// BuildContentPage returns, so the build must run before the update.
        /// </summary>
        public static void BuildContent(FendeVo.Content ct, Channel cn)
        {
            if (!string.IsNullOrEmpty(ct.PageUrl) && Utils.IsAbsoluteUrl(ct.PageUrl))
            {
                return;
            }
            if (cn == null)
            {
                cn = ChannelManager.GetChannel(ct.ChannelId);
            }
            cn.BuildContentPage(ct);

            Contents.PropertiesUpdate(ContentConfiguration.GetCode(cn.ContentType), ct.ContentId, "PageUrl", ct.PageUrl);
            SearchIndexs.IndexContent(ct);
        }

        public static void BuildContent(Content ct, Channel cn, bool newBuild)
        {
            if (!string.IsNullOrEmpty(ct.PageUrl) && Utils.IsAbsoluteUrl(ct.PageUrl))
            {
                return;
            }
            // With newBuild true, any item that already has a PageUrl is skipped, so only items
            // never built get a page.
            if (newBuild && !string.IsNullOrEmpty(ct.PageUrl))//添加操作,避免不必要的生成
            {
                return;
            }
            if (cn == null)
            {
                cn = ChannelManager.GetChannel(ct.ChannelId);
            }
            cn.BuildContentPage(ct);

            Contents.PropertiesUpdate(ContentConfiguration.GetCode(cn.ContentType), ct.ContentId, "PageUrl", ct.PageUrl);
            SearchIndexs.IndexContent(ct);
        }

        public static void BuildChannelPage(Channel cn)
        {
            cn.BuildChannelPage();
        }

        public static void BuildIndexPage()
        {
            // The template and the output file both fall back to index.html when unset. The output
            // always goes under the site root, so HomePage "home.htm" is written as "/home.htm".
            string template = SiteConfig.Instance().HomePageTemplate;
            if (string.IsNullOrEmpty(template))
            {
                template = "index.html";
            }
            string templatePath = Templates.GetTemplate(template, "");
            string file = SiteConfig.Instance().HomePage;
            if (string.IsNullOrEmpty(file))
            {
                file = "index.html";
            }
            Channel.BuildPage(templatePath, "/" + file);
        }

        public static void BuildStaticPage(TemplatePage t)
        {
            Channel.BuildPage(t.FileName, t.StaticPage);
        }
    }

    public class BuildIndex : ITask
    {
        /// <summary>
        /// Takes no settings; the scheduled entry only needs Execute.
        /// </summary>
        public void Deserialize(string comments)
        {

        }

        public void Execute(Task t)
        {
            BuildHtml.BuildIndexPage();
        }
    }
}

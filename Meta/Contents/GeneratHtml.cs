/*
 * Writes static HTML for content items, channel pages, the home page and template pages, handing
 * the rendering to Generator. When the site config's AspxPage flag is set, every method returns
 * early except the home page method. In that case the home page becomes a script redirect to
 * index.aspx. Content generation first recurses into child items and skips items whose PageUrl is
 * an absolute URL. For items of a child content type, it then takes the channel name, template,
 * path, code and type from the parent item and the child type. After rendering, it stores the
 * item's PageUrl when the item had none on entry.
 */
using System.IO;
using System.Collections.Specialized;

using Meta;

namespace Meta.Contents {
	/// <summary>
	/// 生成内容页面和栏目页面
	/// </summary>
	public class GeneratHtml  {

		/// <summary>
		/// 生成某一内容的HTML文件
		/// </summary>
		/// <param name="ct"></param>
		/// <param name="cn"></param>
		public static void GeneratContent(Content ct,Channel cn) {
            // In aspx mode no static file is written for the item or its children.
            if (SiteConfig.GetConfig().AspxPage)
                return;
            // Children are rendered before the parent with the same channel argument, and each
            // child runs every check again.
            if(ct.Childs.Count>0) {
				foreach(Content content in ct.Childs) {
					GeneratContent(content,cn);
				}
			}
			//防止页面跳转地址也生成一个文件
            bool ispageurl = !string.IsNullOrEmpty(ct.PageUrl);

            // Only an absolute PageUrl stops generation; a relative one still gets the page
            // rendered.
            if (ispageurl && StringHelper.IsAbsoluteUrl(ct.PageUrl)) return;
			//内容模板
			if (ct.ChildId>-1)
            {				
				// If the child type or its parent item is missing, the item keeps its own channel
				// settings.
				ChildContent childcn = Channels.GetChildContent(ct.ChildId,false);
                if (childcn != null)
                {
                    Content self =  Accessor.GetContent(childcn.GetParentTypeCode(), ct.ParentId);
				    //判断该专题是否存在
                    if (self != null)
                    {
					    // Called before the overrides; the name comes from the parent item's
					    // Subject, everything else from the child type.
					    ct.ChannelToCopy();
                        ct.Channel.ChannelCode = childcn.Code;
					    ct.Channel.ChannelName = self.Subject;
					    ct.Channel.ContentTemplate = childcn.Template;
                        ct.Channel.ContentPath = childcn.ContentPath;
                        ct.Channel.ContentType = childcn.ContentType;
				    }
                }
			}
			Generator.GeneratContentPage(ct);
            // An item that already had a relative PageUrl is rendered, but that value is not
            // written back.
            if (!ispageurl)
                Accessor.PropertiesUpdate(ct.ContentType, ct.ContentId, "PageUrl", ct.PageUrl);
		}


        /// <summary>
        /// 生成某一内容的HTML文件
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="cn"></param>
        public static void GeneratContent(Content ct, Channel cn, bool newBuild)
        {
            if (SiteConfig.GetConfig().AspxPage)
                return;
            if (ct.Childs.Count > 0)
            {
                foreach (Content content in ct.Childs)
                {
                    // Children always go through the two-argument overload, so newBuild does not
                    // reach them.
                    GeneratContent(content, cn);
                }
            }
            bool ispageurl = !string.IsNullOrEmpty(ct.PageUrl);
            //防止页面跳转地址也生成一个文件
            if (ispageurl && StringHelper.IsAbsoluteUrl(ct.PageUrl)) return;
            // With newBuild set, any item that already has a PageUrl is skipped, so only items
            // with no PageUrl are built.
            if (newBuild)
            {
                if (ispageurl) return;
            }           
            //内容模板
            if (ct.ChildId > 0)
            {
                // Here ChildId must exceed 0, whereas the two-argument overload also accepts 0.
                ChildContent childcn = Channels.GetChildContent(ct.ChildId, false);
                if(childcn!=null)
                {
                    Content self = Accessor.GetContent(childcn.GetParentTypeCode(), ct.ParentId);
                    //判断该专题是否存在
                    if (self != null)
                    {
                        ct.ChannelToCopy();
                        ct.Channel.ChannelCode = childcn.Code;
                        ct.Channel.ChannelName = self.Subject;
                        ct.Channel.ContentTemplate = childcn.Template;
                        ct.Channel.ContentPath = childcn.ContentPath;
                        ct.Channel.ContentType = childcn.ContentType;
                    }
                }
            }
            Generator.GeneratContentPage(ct);
            if (!ispageurl)
                Accessor.PropertiesUpdate(ct.ContentType, ct.ContentId, "PageUrl", ct.PageUrl);
        }

		/// <summary>
		/// 生成栏目
		/// </summary>
		/// <param name="cn"></param>
		public static void GeneratChannelPage(IChannel cn) {
            if (SiteConfig.GetConfig().AspxPage)
                return;
			Generator.GeneratChannelPage(cn);
		}

        /// <summary>
        /// 生成栏目
        /// </summary>
        /// <param name="cn"></param>
        public static void GeneratChannelPage(IChannel cn, NameValueCollection context)
        {
            if (SiteConfig.GetConfig().AspxPage)
                return;
            // The context collection is handed to Generator unchanged.
            Generator.GeneratChannelPage(cn,context);
        }
		/// <summary>
		/// 生成首页
		/// </summary>
        public static void GeneratIndexPage()
        {
            SiteConfig config = SiteConfig.GetConfig();
            if (config.AspxPage)
            {
                CreateIndexPage(config.HomePage);
                return;
            }
            string indextemplate = config.HomePageTemplate;
            // An empty template or home page name falls back to index.html; for example, an empty
            // HomePage gives the output path ~/index.html.
            if (string.IsNullOrEmpty(indextemplate))
                indextemplate = "index.html";
            string templatePath = Templates.GetTemplate(indextemplate, "");
            string home = config.HomePage;
            if (string.IsNullOrEmpty(home))
                home = "index.html";
            Generator.GeneratPage(templatePath, "~/" + home);
        }

		/// <summary>
		/// 生成静态页面
		/// </summary>
		/// <param name="t"></param>
		public static void GeneratStaticPage(TemplatePage t) {
			// The template's full name is rendered into the path held in its StaticPage.
			Generator.GeneratPage(t.GetFullName,t.StaticPage);
		}

        //生成静态首页
        public static void CreateIndexPage(string pageName)
        {
            string path = MContext.MapPath("~/" + pageName);
            // The watcher is notified before the file is replaced, and only when watching is
            // enabled.
            if (Watcher.EnableWatching)
                Watcher.Instance().BeiginChangeFile("~/" + pageName);
            // File.Create replaces any existing home page file with the redirect script.
            StreamWriter sw = new StreamWriter(File.Create(path));
            sw.Write("<script type='text/javascript'>");
            sw.Write(" window.location.href='" + Urls.ResolveUrl("~/index.aspx") + "';");
            sw.Write("</script>");
            sw.Close();
        }
	}
}

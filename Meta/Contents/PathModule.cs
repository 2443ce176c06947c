/*
 * HTTP module that rewrites .aspx requests which have no physical file. A search link on do.aspx
 * is sent to the found content's page, a bare file name under the application root goes to a
 * same-named template when one exists, and other routed paths fall back to ~/index.aspx. Init
 * wires the BeginRequest handler, applies the site's cache factor and starts the page watcher when
 * the Watching configuration enables it. Other extensions and existing files pass through
 * untouched.
 */
using System.Web;
using System.IO;
using System;
using Meta.Data;
using Meta.Security;
using Meta.Diagnostics;
using Meta.Generating;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Meta.Contents
{
    /// <summary>
    /// 处理http请求url
    /// </summary>
    public class PathModule : System.Web.IHttpModule
    {
        #region IHttpModule 成员
        /// <summary>
        /// 组件初始化
        /// </summary>
        /// <param name="app">HttpApplication</param>
        public virtual void Init(System.Web.HttpApplication app)
        {
            app.BeginRequest += new EventHandler(app_OnBeginRequest);
            SiteConfig config = SiteConfig.GetConfig();
            if (config != null)
            {
                MCache.ResetFactor(config.CacheFactor);
            }
            /*启动文件监控*/
            if (Watcher.EnableWatching)
                Watcher.Instance().Initialize();
        }

        #endregion


        static void app_OnPostMapRequestHandler(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            if (app.Context.Handler is System.Web.SessionState.IReadOnlySessionState ||
                app.Context.Handler is System.Web.SessionState.IRequiresSessionState)
            {
                return;
            }
            app.Context.Handler = new SessionHttpHandler(app.Context.Handler);
        }

        /// <summary>
        /// 会话状态HTTP处理程序
        /// </summary>
        public class SessionHttpHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
        {
            internal readonly IHttpHandler OriginalHandler;

            public SessionHttpHandler(IHttpHandler originalHandler)
            {
                OriginalHandler = originalHandler;
            }

            public void ProcessRequest(HttpContext context) { }
            public bool IsReusable { get { return false; } }
        }

        static void app_OnPostAcquireRequestState(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
            SessionHttpHandler handler = HttpContext.Current.Handler as SessionHttpHandler;
            if (handler != null)
            {
                context.Handler = handler.OriginalHandler;
            }
        }
        /// <summary>
        /// 页面请求时检测路径
        /// </summary>
        /// <param name="sender">HttpApplication</param>
        /// <param name="e">EventArgs</param>
        void app_OnBeginRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            string appPath = context.Request.ApplicationPath;
            // Path and extension are lowercased, so later comparisons and the template file lookup
            // use the lowercase form.
            string path = context.Request.Path.ToLower();
            string ext = Path.GetExtension(path).ToLower();

            #region 不处理的扩展
            // Anything but .aspx, including static files and extensionless URLs, leaves the module
            // at once.
            if (ext != ".aspx")
            {
                return;
            }
            #endregion
            //自己添加的do.aspx。是供无刷新站内搜索使用
            #region do.aspx处理 暂时只处理搜索
            if (Path.GetFileName(path) == "do.aspx")
            {
                // Only key=search is handled; other keys, and searches that find no content, fall
                // through to the file and routing checks below.
                string operatekey = context.Request["key"];
                if (operatekey == "search")
                {
                    try
                    {
                        Guid contentId = MContext.GetGuidFromQueryString("id");
                        string type = context.Request["t"];
                        if (contentId != Guid.Empty && !string.IsNullOrEmpty(type))
                        {
                            Meta.Contents.Content content = Accessor.GetContent(type, contentId, false);
                            if (content != null)
                            {
                                // Records the content's page URL against its id in the search
                                // index before the request is served from that URL.
                                SearchIndexs.SetIndexPageUrl(contentId, content.PageUrl);
                                context.RewritePath(content.PageUrl);
                                return;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure while resolving the search ends processing without a
                        // rewrite.
                        return;
                    }
                }
            }
            #endregion

            #region 物理物理路径
            // Apart from the do.aspx search above, an existing file is served as requested.
            if (File.Exists(context.Server.MapPath(path)))
            {
                return;
            }
            #endregion

            #region 路由路径
            // Case is ignored because path was lowercased but ApplicationPath was not. Example
            // with appPath "/": "/about.aspx" leaves "about.aspx", which has no slash, so the
            // template folder is checked for about.aspx.
            if (path.StartsWith(appPath, StringComparison.OrdinalIgnoreCase))
            {
                // Only a bare file name directly under the application root maps to a same-named
                // template. Deeper or unknown paths go to the home page, ~/index.aspx.
                if (path.Substring(appPath.Length).TrimStart('/').IndexOf("/") == -1)
                {
                    string templatePath = Meta.Generating.TemplateHelper.GetTemplatePath;
                    if (File.Exists(MContext.MapPath(templatePath + Path.GetFileName(path))))
                    {
                        // The original query string is appended so the template sees the same
                        // parameters; the ~/index.aspx fallbacks below drop it.
                        context.RewritePath(templatePath + Path.GetFileName(path) + context.Request.Url.Query);
                    }
                    else
                    { 
                        context.RewritePath("~/index.aspx");
                    }
                }
                else
                {
                    context.RewritePath("~/index.aspx");
                }
            }
            #endregion
        }

        private void Rewrite(HttpContext context)
        {
            Size size = new Size(300, 100);
            Image image = new Bitmap(size.Width, size.Height);
            Graphics graphs = Graphics.FromImage(image);
            try
            {
                try
                {
                    graphs.InterpolationMode = InterpolationMode.High;
                    graphs.SmoothingMode = SmoothingMode.HighQuality;
                    graphs.Clear(Color.White);
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    graphs.DrawString(SiteConfig.GetConfig().SiteTitle,
                        new Font("Arial", 12),
                        new SolidBrush(Color.Black),
                        new RectangleF(0, 0, 300, 100), stringFormat);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        image.Save(ms, ImageFormat.Jpeg);
                        context.Response.BinaryWrite(ms.ToArray());
                    }
                }
                catch
                {
                }
            }
            finally
            {
                image.Dispose();
                graphs.Dispose();
            }
        }

        #region IDisposable 成员

        public void Dispose()
        {
        }
        #endregion

    }
}

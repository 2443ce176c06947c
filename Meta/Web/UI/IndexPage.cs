/*
 * Home page that sends visitors to the install pages until the site is configured, then points its
 * page renderer at the home template named in the site configuration.
 */
using System;
using System.Web;
using Meta;
using Meta.Generating;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class IndexPage : System.Web.UI.Page
    {
        protected PageRender index;//首页

        /// <summary> 已安装
        /// </summary> 
        private static int installed = -1;
        public static bool Installed
        {
            get
            {
                // -1 means not yet read; the appsettings install value is read once and cached in
                // the static field for the life of the application, and only 1 counts as
                // installed.
                if (installed == -1)
                {
                    installed = MetaConfig.GetSection("appsettings").GetInt("install");
                }
                return installed == 1;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (System.Configuration.ConfigurationManager.ConnectionStrings["metasql"] == null || !Installed)
            {
                Response.Redirect("~/install/");                  
                return;
            }

            //设置首页
            this.index.TemplateFileName = SiteConfig.GetConfig().HomePageTemplate;
        }
    }
}

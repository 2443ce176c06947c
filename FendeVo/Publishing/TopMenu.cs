/*
 * Builds a three-link menu (home, space, logout) just before rendering, adding each link as a
 * child hyperlink with bar separators between them.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace FendeVo.Publishing
{
    public class TopMenu : WebControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            

            string[] texts = new string[3];
            string[] urls = new string[3];

            texts[0] = MContext.GetString("home");
            urls[0] = MContext.Current.HostUrl;


            texts[1] = MContext.GetString("space");
            urls[1] = Urls.GetUrl("space");

            texts[2] = MContext.GetString("logout");
            // Logout carries a ret query parameter pointing at the admin login page, resolved from
            // the application root.
            urls[2] = Urls.GetUrl("logout") + "?ret=" + this.ResolveUrl("~/admin/login.aspx");
            
            for(int i=0;i<3;i++)
            {
                string url = urls[i];
                if (url.IndexOf("http://") == -1)
                {
                    url = this.ResolveUrl(url);
                }

                HyperLink hl = new HyperLink();
                hl.Text = texts[i];
                hl.NavigateUrl = url;
                this.Controls.Add(hl);

                // Only the first two links open in a new window and get a trailing "|", so logout
                // gets neither.
                if (i < 2)
                {
                    hl.Target = "_blank";
                    Literal l = new Literal();
                    l.Text = "|";
                    this.Controls.Add(l);
                }
            }

        }
    }
}

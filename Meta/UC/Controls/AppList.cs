/*
 * Renders an unordered list of application links as one HTML string. The list is built when the
 * request is authenticated or carries a userid query value of 0 or more. In that case each entry
 * of ExternalConfig.Externals becomes a list item with its image as background, a main link and a
 * command link. Otherwise the list holds two links, resolved from the ulogin and uregister URL
 * keys.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class AppList : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<ul id='app' class='app_list'>");

            // A userid of 0 or more counts as given. It shows the externals even to a visitor who
            // is not authenticated. Values below 0 count as absent.
            int userid = MContext.Current.GetIntFromQueryString("userid");
            if (MContext.Current.IsAuthenticated || userid > -1)
            {
                External[] externals = ExternalConfig.Externals;
                foreach (External external in externals)
                {
                    string urlTarget = external.Url;
                    if (userid > -1)
                    {
                        // IndexOf greater than 0 means the URL already has a query. For userid 5,
                        // "/a.aspx?x=1" becomes "/a.aspx?x=1&userid=5", while "/a.aspx" becomes
                        // "/a.aspx?userid=5".
                        if (urlTarget.IndexOf("?") > 0)
                        {
                            urlTarget += "&userid=" + userid;
                        }
                        else
                        {
                            urlTarget += "?userid=" + userid;
                        }
                    }
                    builder.Append("<li style='background-image: url(" + external.ImageUrl + ")'>" +
                        "<a style='margin-left:3px' href='" + urlTarget + "'>" + external.Name + "</a><em>" +
                         "<a href='" + external.CommandUrl + "'>" + external.Command + "</a></em></li>");
                }
            }
            else
            {
                builder.Append("<li class='app-login'><a href='" + this.ResolveUrl(Urls.GetUrl("ulogin")) + "'>登录</a></li>");
                builder.Append("<li class='app-register'><a href='" + this.ResolveUrl(Urls.GetUrl("uregister")) + "'>注册</a></li>");
            }
            builder.Append("</ul>");
            writer.Write(builder.ToString());
        }
    }
}

/*
 * Renders a table of site and server details. It shows the site title and HTML text from
 * SiteConfig, plus an online-update link when the user may update settings and the update patch
 * reports a code. After that come the OS and CLR versions, the web server software and some
 * process figures.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Diagnostics;

namespace Meta.Web.UI
{
    public class SystemControl : Table
    {
        protected override void RenderContents(HtmlTextWriter writer)
        {
            Meta.Contents.IStatistic ssite = Meta.Contents.SiteConfig.GetConfig();
            writer.Write("<tr><th>" + ssite.Title() + "</th><td>" + ssite.HtmlText());

            if (Passport.Permissions.Validate(Passport.PermissionKey.setting, Passport.PermissionOption.Update))
            {
                var patch = Meta.Platform.AppServer.GetUpdatePatch("5.0.0.20510");
                // A patch code that parses to zero adds no link; any nonzero code shows the update
                // dialog link.
                int t = TypeParse.ToInt(patch.Code);
                if (t != 0)
                {
                    writer.Write("&nbsp;&nbsp;&nbsp;&nbsp;<a  href=\"javascript:" + DivDialog.GetDialogScript(this.ResolveUrl(Urls.GetUrl("update")) + "?v=5.0.0.20510", 500, 280) + "\">!在线升级</a>");
                }
            }
            writer.Write("</td></tr>");

            Process proc = Process.GetCurrentProcess();
            writer.Write("<tr><th>" + ResourceLoader.GetString("OS") + "</th><td> " + Environment.OSVersion.ToString() + "&nbsp;&nbsp;.NET CLR:" + Environment.Version + " </td></tr>");
            writer.Write("<tr><th>" + ResourceLoader.GetString("Server software") + "</th><td> " + this.Page.Request.ServerVariables["SERVER_SOFTWARE"] + " </td></tr>");
            // Shows the process id, private memory and managed heap size; each size is divided by
            // 1024 twice into whole megabytes, e.g. 157,286,400 bytes prints as 150.
            writer.Write("<tr><th>" + ResourceLoader.GetString("Performance") + "</th><td> " + proc.Id + " - " + proc.PrivateMemorySize64 / 1024 / 1024 + " - " + GC.GetTotalMemory(false) / 1024 / 1024 + " </td></tr>");
        }
    }
}

/*
 * Guards admin pages. On load it registers an embedded tracking script and enforces admin login
 * and group membership. It then writes a redirect to the admin login page when the visitor is not
 * a logged-in admin or when any check throws.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;
using Meta.Data;

namespace Meta.Web.UI
{
    public class AdminCheck : Literal
    {
        /// <summary>
        /// Both [url] markers receive the resolved login address; going through window.top moves
        /// the whole frameset, not only the frame that holds this control.
        /// </summary>
        private string script = @"
<script type='text/javascript'>
if (window==window.top)
     window.location.href='[url]'; 
else
     window.top.location.href='[url]';
</script>
";

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Meta.Web.UI.Resources.track.js");
            try
            {
                if (MContext.GetPageName().ToLower() != "bottom.aspx")
                {
                    if (Validator.IsLoginAdminUser() && Authentication.IsAgen)
                        Authentication.AgenLogout();   
                }
                if (SiteConfig.GetConfig().CheckAdminLogin)
                {
                    if (!Authentication.IsAuthenticated)
                        PageHelper.GoHistory();
                    if (!UserGroups.InAdminGroups(Passport.Authentication.User.GroupId))
                        PageHelper.GoHistory();
                }
                if (!Validator.IsLoginAdminUser())
                    Page.Response.Write(script.Replace("[url]", ResolveUrl(Urls.GetUrl("adminlogin"))));
            }
            catch 
            {
                // Any exception in the checks above is handled the same way as not being logged
                // in.
                Page.Response.Write(script.Replace("[url]", ResolveUrl(Urls.GetUrl("adminlogin"))));
            }
        }
    }
}

/*
 * Ends the response early for anyone not logged in as an admin user, replacing the whole page
 * output with one link to the site root showing the site title.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Data;
using System.Web.UI;

namespace Meta.Web.UI
{
    public class Check : Literal
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!Validator.IsLoginAdminUser())
            {
                this.Page.Response.Clear();
                this.Page.Response.Write("<a href='/'>" + Meta.Contents.SiteConfig.GetConfig().SiteTitle + "</a>");
                this.Page.Response.End();
            }
        }

    }
}

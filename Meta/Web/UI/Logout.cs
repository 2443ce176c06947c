/*
 * Signs the user out, clears the back-office admin session, and then redirects the browser to the
 * application root.
 */
using System;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class Logout:System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Authentication.SignOut();

            //清理后台SESSION
            Meta.Web.UI.Validator.LogoutAdminUser();

            Response.Redirect("~/");

        }
    }
}

/*
 * Shows a user's profile through an object view template. CreateObject picks the profile, and the
 * base class binds it into the template; AttachChildControls then adjusts two bound fields. The
 * profile belongs to the userid query value, or to the signed-in user when none is given. The
 * begin and end tag overrides write nothing, so only the template's own markup is emitted.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using System.Web.UI;

using System.Web.UI.WebControls;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class ProfileView : Meta.Web.Controls.ObjectViewControl
    {
        public ProfileView()
        {
            this.FileUrl = "skins/ucenter/profileview.ascx";
        }

        public override void RenderBeginTag(System.Web.UI.HtmlTextWriter writer)
        {
        }
        public override void RenderEndTag(System.Web.UI.HtmlTextWriter writer)
        {
        }
        protected override object CreateObject()
        {
            Meta.Web.CurrentContext c = MContext.Current;

            int userId = c.GetIntFromQueryString("userid");

            // -1 is the value this code treats as no userid in the query.
            if (userId == -1)
            {
                userId = MContext.Current.User.UserId;
            }


            return ProfileAccess.GetProfile(userId);
        }

        protected override void AttachChildControls()
        {
            // The base attach runs first so the homepage text and birthdate below already hold
            // bound profile values.
            base.AttachChildControls();

            HyperLink hLink = this.FindControl("homepage") as HyperLink;
            if(hLink!=null){
                Uri homeUri;
                // Only absolute http or https addresses become the link target; a relative path or
                // any other scheme leaves NavigateUrl unset.
                if (Uri.TryCreate(hLink.Text.Trim(), UriKind.Absolute, out homeUri)
                    && (homeUri.Scheme == Uri.UriSchemeHttp || homeUri.Scheme == Uri.UriSchemeHttps))
                {
                    hLink.NavigateUrl = homeUri.AbsoluteUri;
                }
            }

            MetaLiteral litBirthdate = this.FindControl("Birthdate") as MetaLiteral;
            // A birthdate that doesn't parse, or a missing Birthdate control, ends in the empty
            // catch and the text stays as bound; a parsed date such as 1990-03-05 becomes
            // "03月05日", month and day only.
            try
            {
                litBirthdate.Text = DateTime.Parse(litBirthdate.Text).ToString("MM月dd日");
            }
            catch
            { 
            }
        }
    }
}

/*
 * Fills a skin template with the signed-in user's name, group label, last login time and last
 * login IP, all read from MContext.Current.User. The group label comes from looking up the user's
 * GroupId in Enumerations.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web;

namespace Meta.UC.Controls
{
    public class CurrentUser : BaseTemplateControl
    {
        public CurrentUser()
        {
            this.FileUrl = "skins/ucenter/CurrentUser.ascx";
        }

        protected override void AttachChildControls()
        {
            Literal username = this.FindControl("username") as Literal;
            Literal usergroup = this.FindControl("usergroup") as Literal;

            Literal logindate = this.FindControl("logindate") as Literal;
            Literal lastloginip = this.FindControl("lastloginip") as Literal;

            User loginUser = MContext.Current.User;
            EnumItem enumItem = Enumerations.GetEnumItem(loginUser.GroupId);
            username.Text = loginUser.UserName;
            // When Enumerations has no item for the GroupId, the label is left empty instead of
            // dereferencing null.
            usergroup.Text = enumItem == null ? "" : enumItem.Text;

            // ToString() with no format follows the culture of the current request thread.
            logindate.Text = loginUser.LastLoginDate.ToString();
            lastloginip.Text = loginUser.LastloginIP;
        }
    }
}

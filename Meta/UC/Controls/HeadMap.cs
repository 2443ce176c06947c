/*
 * Renders a small header card with an avatar and a space link, for either the signed-in user or
 * another user given by the userID query value. Render picks which user to show. It then uses the
 * session value under "___location" to hide the card, redirect to login, or label the link. Only
 * after that does it fill the template's thumbnail and link controls and render them. All work
 * happens at render time, so the card follows the request and session as they stand then.
 */
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class HeadMap: Meta.Web.Controls.TemplateControl
    {
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // An id equal to the signed-in user's own id is folded to -1, so viewing yourself
            // takes the same path as giving no id; from here on -1 means the current user.
            int userID = MContext.Current.GetIntFromQueryString("userID");
            if (userID == MContext.Current.User.UserId)
            {
                userID = -1;
            }


            User currUser = null;
            if (userID > -1)
            {
                //如果查看地图并非登录用户而是别人则可以继续
                currUser = Users.GetUser(userID);
            }
            else
            {
                currUser = MContext.Current.User;
            }

            object location = this.Page.Session["___location"];

            // With no user or an anonymous one, a stored location clears that session entry and
            // redirects to the login page; with no location the card is just hidden.
            if (currUser == null || currUser.IsAnonymousUser)
            {
                if (location != null)
                {
                    this.Page.Session["___location"] = null;
                    this.Page.Response.Redirect(Urls.GetUrl("ulogin"));
                }
                else
                {
                    this.Visible = false;
                    return;
                }
            }

            // A location of "space" hides the card even for a valid user.
            if (location != null&&location.ToString()=="space")
            {
                this.Visible = false;
                return;
            }

            Profile profile = ProfileAccess.GetProfile(currUser.UserId);

            Thumbnail thumb = this.FindControl("thumbnail") as Thumbnail;
            Literal litTitle = this.FindControl("title") as Literal;
            HyperLink linkSpace = this.FindControl("spacelink") as HyperLink;

            // The userid query is appended only for another user's card, e.g. userID 42 gives the
            // space URL plus "?userid=42"; your own card links to the bare space URL.
            thumb.NavigateUrl = Urls.GetUrl("space")+(userID>-1?"?userid="+userID:"");
            thumb.ImageUrl = "/u/faces/" + profile.AvatarFile;
            linkSpace.NavigateUrl = thumb.NavigateUrl;

            // Another user's link reads their name followed by "的空间"; your own reads "我的" followed
            // by the session location, or by "我的空间" when no location is stored.
            string model = location != null?location.ToString():"我的空间";
            linkSpace.Text = userID > -1 ? currUser.UserName + "的空间" : "我的" + model;

            if (location == null)
            {
                location = "";
            }

            base.Render(writer);
        }
    }
}

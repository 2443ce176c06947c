/*
 * Two template controls that choose whose space to show from the userID query value. When the
 * value names the signed-in user, or is negative, the signed-in user is used; otherwise that user
 * is loaded. Both do this in Render, after the page's events, and fall back to plain rendering
 * when no user is found. Space writes the user name and encoded nickname into the title literal.
 * UserInfo sets the avatar and builds message and friend links for other visitors.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace Meta.UC.Controls
{
    public class Space : TemplateControl
    {
        protected override void OnLoad(EventArgs e)
        {
            // Set before base.OnLoad, so the session value is in place before the Load event is
            // raised.
            this.Page.Session["___location"] = "space";
            base.OnLoad(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            int userID=MContext.Current.GetIntFromQueryString("userID");

            if(userID==MContext.Current.User.UserId)
            {
                // Mapping the own id to -1 sends that case down the else branch; for example,
                // userID 5 while signed in as user 5 uses MContext.Current.User instead of calling
                // Users.GetUser.
                userID = -1;
            }
            User user=null;
            if(userID>-1)
            {
                user = Users.GetUser(userID);

            }
            else
            {
                user = MContext.Current.User;
            }

            if(user==null)
            {
                base.Render(writer);
                return;
            }
            Profile profile =ProfileAccess.GetProfile(user.UserId);
            Literal title = this.FindControl("title") as Literal;
            // The nickname is HTML-encoded and wrapped in an em element after the user name.
            title.Text = user.UserName + " <em>" + HttpUtility.HtmlEncode(user.NickName) + "</em>";

            base.Render(writer);
        }
    }

    public class UserInfo : TemplateControl
    {

        protected override void Render(HtmlTextWriter writer)
        {
            int userID = MContext.Current.GetIntFromQueryString("userID");

            if (userID == MContext.Current.User.UserId)
            {
                userID = -1;
            }
            User user = null;
            if (userID > -1)
            {
                user = Users.GetUser(userID);

            }
            else
            {
                user = MContext.Current.User;
            }

            if (user == null)
            {
                base.Render(writer);
                return;
            }
            Profile profile = ProfileAccess.GetProfile(user.UserId);
           

            Thumbnail tmImage=this.FindControl("thumbnail") as Thumbnail;
            Literal litList = this.FindControl("list") as Literal;
            Literal edit=this.FindControl("edit") as Literal;

            // The avatar URL is the fixed /u/faces/ folder followed by the profile's AvatarFile.
            tmImage.ImageUrl = "/u/faces/"+profile.AvatarFile;


            int currentUserId=MContext.Current.User.UserId;


            StringBuilder sb=new StringBuilder();


            // The links appear only for a signed-in visitor (id above -1) viewing someone else's
            // space, and in that case the edit literal is hidden. On one's own space the list
            // stays empty and edit stays visible.
            if(currentUserId>-1 && user.UserId!=currentUserId)
            {
                sb.Append("<li><a href=\"javascript:showPopWin('" + this.ResolveUrl(Urls.FormatUrl("sendbox",user.UserId)) + "', 500, 336, 'eeee');\">发短消息</a></li>");


                Friend f = null;
                // The add-friend link appears only when Friends.ExistFriend returns false for the
                // current user id.
                if (!Friends.ExistFriend(currentUserId, ref f))
                {
                    sb.Append("<li><a href=\"javascript:showPopWin('" + this.ResolveUrl(Urls.FormatUrl("AddFriend", user.UserId)) + "', 400, 300, 'eeee')\">加为好友</a></li>");
                }

                edit.Visible = false;
            }
            


            litList.Text = sb.ToString();
            base.Render(writer);
        }
    }
}

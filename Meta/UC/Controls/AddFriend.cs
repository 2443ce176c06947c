/*
 * Popup control for adding the user named by the id query value as a friend. AttachChildControls
 * finds the template's controls, shows that user's name and avatar, and wires the OK button only
 * when the user exists. The click handler files the friend under an existing group or a newly
 * created one, then closes the parent popup through script.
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

using System.Web.UI.HtmlControls;

namespace Meta.UC.Controls
{
    public class AddFriend : Meta.Controls.BaseTemplateControl
    {


        public AddFriend()
        {
            // The template the child controls are found in.
            this.FileUrl = "skins/ucenter/AddFriend.ascx";

        }

        private GroupDropDownList group;
        private Literal userName;
        private Button ok;

        private HtmlInputRadioButton optOld;
        private HtmlInputRadioButton optNew;

        private TextBox txtGroup;



        private Thumbnail thumbnail;
        private int fID;

        protected override void AttachChildControls()
        {
            HtmlTitle.SetTitle("加好友");
            
            this.group = this.FindControl("group") as GroupDropDownList;
            this.userName = this.FindControl("userName") as Literal;
            this.ok = this.FindControl("ok") as Button;
            this.thumbnail = this.FindControl("thumbnail") as Thumbnail;

            this.optOld = this.FindControl("optOld") as HtmlInputRadioButton;
            this.optNew = this.FindControl("optNew") as HtmlInputRadioButton;
            this.txtGroup = this.FindControl("txtGroup") as TextBox;

            // The existing-group option starts selected, so the new-group name box starts hidden.
            // The radio buttons only toggle its display in the browser.
            optOld.Checked = true;
            txtGroup.Style.Add("display", "none");

            optNew.Attributes.Add("onclick", "javascript:document.getElementById('"+txtGroup.ClientID+"').style.display='block';");
            optOld.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='none';");

            this.fID = MContext.Current.GetIntFromQueryString("id");

            User u = Users.GetUser(fID);
            if (u != null)
            {
                userName.Text = u.UserName;

                Profile profile = ProfileAccess.GetProfile(u.UserId);
                thumbnail.ImageUrl = "/ucenter/faces/" + profile.AvatarFile;
                // The handler is attached only for an existing user, so for an unknown id the
                // button does nothing on postback.
                ok.Click += new EventHandler(ok_Click);
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            Friend f = new Friend();
            if (optNew.Checked)
            {
                Group g = new Group();
                // An empty name falls back to a fixed default group name.
                g.Name = txtGroup.Text==""?"未命名":txtGroup.Text;
                g.UserID = MContext.Current.User.UserId;
                g.GroupType = GroupType.Friend;

                // The value Groups.Access returns for the new group is stored as the friend's
                // group ID.
                f.GroupID = Groups.Access(g, ObjectAction.New);
                f.UserID = g.UserID;
            }
            else
            {
                f.GroupID = group.SelectedId;
                // In both branches the friend entry belongs to the current user.
                f.UserID = MContext.Current.User.UserId;
            }
            f.FriendID = this.fID;
            Friends.Access(f, ObjectAction.New);

            // Writes script into the response that calls the parent window's hidePopWin to close
            // the popup.
            this.Page.Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }
    }
}

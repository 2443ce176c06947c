/*
 * Page for adding a user as the current user's friend. OnLoad resolves the target from the uid
 * query value, shows either a prompt or a username box, and makes the radio buttons toggle the
 * new-group textbox on the client. ok_Click checks the target, optionally creates a new friend
 * group, stores the friendship and closes the hosting popup.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using Meta;
using Meta.Controls;
using Meta.Generating;
using Meta.Passport;
using Meta.Contents;
using Meta.Member.Controls;

namespace Meta.Member
{
    public class AddFriend : FormPage
    {
        protected Meta.Member.Controls.GroupDropDownList group;
        protected System.Web.UI.WebControls.TextBox userName;
        protected System.Web.UI.WebControls.Button ok;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton optOld;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton optNew;
        protected System.Web.UI.WebControls.TextBox txtGroup;
        protected Label adduser,msg;

        /// <summary>
        /// Target user from the uid query; when it stays null, the click handler falls back to the
        /// typed name.
        /// </summary>
        private User u;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Defaults to the existing-group option with the new-group textbox hidden; the onclick
            // handlers show or hide that textbox in the browser.
            optOld.Checked = true;
            txtGroup.Style.Add("display", "none");

            optNew.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='block';");
            optOld.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='none';");
            int id = MContext.GetIntFromQueryString("uid");
            u = Meta.Passport.Users.GetUser(id);
            if (u != null)
            {
                userName.Text = u.UserName;
                adduser.Text = string.Format(ResourceLoader.GetString("you are adding {0} for friends"), u.UserName);
                // With a known target, the username box is hidden and preset, so the click handler
                // uses u directly.
                userName.Visible = false;
            }
            else
                adduser.Text = ResourceLoader.GetString("Username") + ":";
            msg.Style.Add("color", "red");

            ok.Click += new EventHandler(ok_Click);
        }

        void ok_Click(object sender, EventArgs e)
        {
            Friend f;
            if (u == null)
                u = Meta.Passport.Users.GetUser(userName.Text);
            if (u == null || u.IsAnonymousUser)
            {
                msg.Text = ResourceLoader.GetString("User does not exist");
                return;
            }
            // Rejects adding oneself and anyone already in the current user's cached friend list.
            if (u.UserName == Users.CurrentUser.UserName || FriendAccess.ExistFriend(u.UserId, out f))
            {
                msg.Text = ResourceLoader.GetString("This user is your friend");
                return;
            }
            f = new Friend();
            f.UserId = Users.CurrentUser.UserId;
            if (optNew.Checked)
            {
                // A new group takes the typed name or a localized placeholder and belongs to the
                // current user. The value returned by GroupAccess.Access becomes the friend's
                // group id.
                Group g = new Group();
                g.Name = txtGroup.Text == "" ? ResourceLoader.GetString("Not named") : txtGroup.Text;
                g.UserId = f.UserId;
                g.GroupType = GroupType.Friend;
                f.GroupId = GroupAccess.Access(g, Meta.Data.ActionType.Add);
            }
            else
                f.GroupId = group.SelectedId;
            f.FriendId = u.UserId;
            FriendAccess.Access(f, Meta.Data.ActionType.Add);
            // Calls the parent window's hidePopWin, closing the popup this page is shown in.
            Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }
    }
}

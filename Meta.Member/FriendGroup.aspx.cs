/*
 * Popup page that moves one of the current user's friends into an existing friend group, or into a
 * new group created on the spot. OnLoad loads the friend named by uid and wires the OK button only
 * when that friend belongs to the current user. OnPreRender preselects the friend's present group
 * on the first load. ok_Click saves the change and closes the popup through its parent window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Data;
using Meta.Member.Controls;

using Meta.Passport;

namespace Meta.Member
{
    public class FriendGroup : FormPage
    {
        protected GroupDropDownList group;
        protected Label username;
        protected Button ok;
        protected HtmlInputRadioButton optOld;
        protected HtmlInputRadioButton optNew;
        protected TextBox txtGroup;

        private Friend f;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // These settings are reset on every load, so the radios and the hidden textbox start
            // in the existing-group state. The onclick handlers only show or hide the textbox in
            // the browser.
            this.optOld.Checked = true;

            this.txtGroup.Style.Add("display", "none");

            optNew.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='block';");
            optOld.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='none';");

            int uid = MContext.GetIntFromQueryString("uid");
            f = FriendAccess.GetFriend(uid);
            // A friend record owned by someone else is dropped, so neither the name nor the button
            // is set up.
            if (f != null && f.UserId != Users.CurrentUser.UserId)
            {
                f = null;
            }

            if (f != null)
            {

                username.Text = f.FriendName;
                ok.Click += new EventHandler(ok_Click);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!this.Page.IsPostBack && f != null)
            {
                this.group.SelectedValue = f.GroupId.ToString();
            }

        }

        void ok_Click(object sender, EventArgs e)
        {
            if (optNew.Checked)
            {
                Group gp = new Group();
                // An empty name falls back to a default name. The id returned by the insert
                // becomes the friend's group.
                gp.Name = this.txtGroup.Text == "" ? "未命名" : this.txtGroup.Text;
                gp.UserId = f.UserId;
                gp.GroupType = GroupType.Friend;
                f.GroupId = GroupAccess.Access(gp, ActionType.Insert);
            }
            else
            {
                f.GroupId = group.SelectedId;
            }

            FriendAccess.Access(f, ActionType.Update);
            Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }

    }
}

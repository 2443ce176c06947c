/*
 * Page that moves a friend, chosen by the uid query value, into an existing group or into a newly
 * created one, then closes its parent popup. OnLoad loads the friend and wires the button,
 * OnPreRender preselects the friend's group, and the click handler saves the change.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Member.Controls;
using Meta.Passport;

namespace Meta.Member
{
	/// <summary>
	/// 更改好友分组。
	/// </summary>
	public class FriendGriup : Page
	{
		protected GroupDropDownList group;
		protected Label username;
        protected Button ok;
        protected HtmlInputRadioButton optOld,optNew;
        protected TextBox txtGroup;
		private Friend f;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            optOld.Checked = true;
            txtGroup.Style.Add("display", "none");
            // The radio buttons only toggle the new-name box on the client; which one is checked
            // decides the path taken in ok_Click.
            optNew.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='block';");
            optOld.Attributes.Add("onclick", "javascript:document.getElementById('" + txtGroup.ClientID + "').style.display='none';");
            
			int uid = MContext.GetIntFromQueryString("uid");
			f = FriendAccess.GetFriend(uid);
			if (f != null)
			{
				username.Text = f.FriendName;
                // The handler is attached only when the friend exists, so with an unknown uid the
                // button runs no handler and f is never null inside ok_Click.
                ok.Click += new EventHandler(ok_Click);
			}
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (f != null)
            {
                group.SelectedValue = f.GroupId.ToString();
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            if (optNew.Checked)
            {
                Group g = new Group();
                // A blank name falls back to the localized Not named text.
                g.Name = txtGroup.Text == "" ? ResourceLoader.GetString("Not named") : txtGroup.Text;
                g.UserId = f.UserId;
                g.GroupType = GroupType.Friend;
                // The id returned by adding the group becomes the friend's group.
                f.GroupId = GroupAccess.Access(g, Meta.Data.ActionType.Add);
            }
            else
            {
                f.GroupId = group.SelectedId;
            }
            FriendAccess.Access(f, Meta.Data.ActionType.Update);
            this.Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }
	}
}

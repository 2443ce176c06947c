/*
 * Popup dialog for moving one of the signed-in user's friends to a group, with an option to rename
 * the selected group. AttachChildControls loads the friend given by query-string f and preselects
 * that friend's group. ok_Click renames the selected group when a name was typed, and moves the
 * friend when the selection changed. It then closes the popup through the parent's hidePopWin.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace Meta.UC.Controls
{
    public class FriendGroup : BaseTemplateControl
    {
        GroupDropDownList group;
        TextBox txtName;
        Button ok, cancel;
        /// <summary>
        /// Loaded in AttachChildControls and reused by ok_Click; when the user has no friend with
        /// that id it is null, and only the rename can run.
        /// </summary>
        Friend friend;
        public FriendGroup()
        {
            this.FileUrl = "skins/ucenter/FriendGroup.ascx";
            HtmlTitle.SetTitle("设置分组");
        }

        protected override void AttachChildControls()
        {
            group = this.FindControl("group") as GroupDropDownList;
            txtName = this.FindControl("txtName") as TextBox;
            cancel = this.FindControl("cancel") as Button;
            ok = this.FindControl("ok") as Button;
            ok.Click += new EventHandler(ok_Click);
            cancel.Attributes.Add("onclick", "iframe:parent.hidePopWin(false);");

            int fid = MContext.Current.GetIntFromQueryString("f");
            friend = Friends.GetFriend(MContext.Current.User.UserId, fid);
            if (friend != null)
            {
                group.SelectedId = friend.GroupID;
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            // The rename applies to whichever group is selected in the list, and happens only when
            // Groups.GetGroup returns a group for that id.
            if (txtName.Text != string.Empty)
            {
                Group g = Groups.GetGroup(group.SelectedId);
                if (g != null)
                {
                    g.Name = txtName.Text;
                    Groups.Access(g, ObjectAction.Update);
                }
            }

            if (friend != null)
            {
                // Compared with the stored GroupID so that an unchanged selection writes no
                // update.
                if (group.SelectedId != friend.GroupID)
                {
                    friend.GroupID = group.SelectedId;
                    Friends.Access(friend, ObjectAction.Update);
                }
            }
            this.Page.Response.Write("<script>iframe:parent.hidePopWin(false);</script>");
        }
    }
}

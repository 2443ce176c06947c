/*
 * Sends one message to each selected group, using the Sendtogroups skin. AttachChildControls
 * checks access, captures the current context and wires btOK. On click, a single Message is filled
 * from the title and body boxes, with the current user as sender. It is passed to
 * MessageAccess.Send once per selected group id, and then the page goes to the manageusers URL.
 */
using System;
using System.Text;
using System.Web;
using System.Data;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;

using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class Sendtogroups : BaseTemplateControl
    {
        private EnumerationCheckBoxList groups;
        System.Web.UI.WebControls.Button btOK;
        System.Web.UI.WebControls.TextBox txtTitle;
        System.Web.UI.WebControls.TextBox txtBody;
        private Meta.Web.CurrentContext context;

        public Sendtogroups()
        {
            FileUrl = "skins/ucenter/Sendtogroups.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check();
            context = MContext.Current;
            btOK = FindControl("btOK") as System.Web.UI.WebControls.Button;
            groups = FindControl("groups") as EnumerationCheckBoxList;
            txtTitle = FindControl("txtTitle") as System.Web.UI.WebControls.TextBox;
            txtBody = FindControl("txtBody") as System.Web.UI.WebControls.TextBox;
            // btOK is used without a null check, so the skin must provide a Button with id btOK.
            btOK.Click += new System.EventHandler(btOK_Click);
            SiteMap.AddNode(MContext.GetString("title_sendtogroups"));
        }

        private void btOK_Click(Object sender, System.EventArgs e)
        {
            Meta.UC.Message msg = new Meta.UC.Message();
            msg.Subject = this.txtTitle.Text;
            msg.Body = this.txtBody.Text;
            msg.FromUserId = context.User.UserId;
            int[] ids = groups.SelectedIds;
            // The same msg object goes to every group. With no group selected nothing is sent, but
            // the redirect still happens.
            foreach (int id in ids)
            {
                Meta.UC.MessageAccess.Send(msg, id);
            }
            context.Redirect(Urls.GetUrl("manageusers"));
        }
    }
}

/*
 * Edits an approval flow, which is a name plus a list of roles. On first load it fills the name
 * and chosen roles from the stored flow when the query-string id is positive, and fills the list
 * of all system roles. The add and rem buttons move roles into and out of the chosen list across
 * postbacks. ok joins the chosen role ids with "|" and saves them, as an update when id is
 * positive and as an add otherwise.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Passport;
using Roles = Meta.Passport.Roles;
using Meta.Contents;

namespace Meta.Web.UI
{
	public class AppflowEditor : BaseTemplateControl
	{
		private int id;
		private Appflow flow;
		private TextBox name;
		private ListBox roles;
		private ListBox sysroles;
		private Button add;
		private Button rem;
		private Button ok;
		private Button cancel;

		public AppflowEditor()
		{
			this.FileUrl = UIUtils.ResolveControlUrl("AppflowEditor.ascx");
		}

		protected override void AttachChildControls()
		{
			// The access check runs before any flow is loaded, so a user without edit rights never
			// reaches the lookup.
			Permissions.AccessCheck(ModuleId.Content, Authority.Edit);
			this.id = MContext.GetIntFromQueryString("id");
			if (this.id > 0)
			{
				this.flow = Approvals.GetAppflow(id);
			}
			else
			{
				this.flow = new Appflow();
			}

			this.name = this.FindControl("name") as TextBox;
			this.roles = this.FindControl("roles") as ListBox;
			this.sysroles = this.FindControl("sysroles") as ListBox;
			this.add = this.FindControl("add") as Button;
			this.rem = this.FindControl("rem") as Button;
			this.ok = this.FindControl("ok") as Button;
			this.cancel = this.FindControl("cancel") as Button;

			// Cancel skips validation, so the user can leave even when the name field would fail a
			// validator.
			this.cancel.CausesValidation = false;

			// ListBox items survive postbacks in view state, so they are filled only once;
			// refilling them would duplicate entries and undo the user's add and remove changes.
			if (!this.Page.IsPostBack)
			{
				if (this.id > 0)
				{
					this.name.Text = this.flow.Name;
					foreach (Role r in this.flow.RoleList)
					{
						this.roles.Items.Add(new ListItem(r.RoleName, r.RoleId.ToString()));
					}
				}

				List<Role> list = Roles.GetRoles();
				foreach (Role r in list)
				{
					this.sysroles.Items.Add(new ListItem(r.RoleName, r.RoleId.ToString()));
				}
			}

			// Handlers are attached on every request because the button events fire after this
			// setup runs.
			this.add.Click += new EventHandler(this.add_Click);
			this.rem.Click += new EventHandler(this.rem_Click);
			this.cancel.Click += new EventHandler(this.cancel_Click);
			this.ok.Click += new EventHandler(this.ok_Click);

			SiteMap.AddNode("审核流程", Urls.GetUrl("appflowlist"));
			if (this.id > 0)
				SiteMap.AddNode(this.flow.Name);
			else
				SiteMap.AddNode(this.GetLang("New"));
		}

		private void ok_Click(object sender, EventArgs e)
		{
			flow.Name = name.Text;
			List<string> roleids = new List<string>();
			foreach (ListItem l in roles.Items)
			{
				roleids.Add(l.Value);
			}
			// For example, chosen role ids 3 and 7 become "3|7", and an empty list gives an empty
			// string.
			flow.Roles = string.Join("|", roleids.ToArray());

			Approvals.UpdateAppflow(flow, (id > 0) ? ActionType.Update : ActionType.Add);
			MContext.Redirect(Urls.GetUrl("appflowlist"));
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			MContext.Redirect(Urls.GetUrl("appflowlist"));
		}

		private void rem_Click(object sender, EventArgs e)
		{
			if (roles.SelectedIndex > -1)
			{
				roles.Items.RemoveAt(roles.SelectedIndex);
			}
		}

		private void add_Click(object sender, EventArgs e)
		{
			if (sysroles.SelectedIndex > -1)
			{
				string roleid = sysroles.SelectedValue;
				// Returns early when the role is already chosen, so each role id appears only
				// once.
				foreach (ListItem l in roles.Items)
				{
					if (l.Value == roleid)
						return;
				}
				// The display name comes from a fresh role lookup rather than from the selected
				// system item.
				Role r = Roles.GetRole(TypeParse.ToInt(roleid));
				roles.Items.Add(new ListItem(r.RoleName, r.RoleId.ToString()));
			}
		}
	}
}

/*
 * Lets a shop owner grant other users access to the shop tied to the current admin login, and
 * withdraw it. OnLoad checks for an admin login and that the shop belongs to the current user. It
 * then wires the buttons and fills the checkbox list through BoxBing, which each handler calls
 * again after changing the authorizations.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;
using Meta.Controls;
using System.Collections.Generic;

namespace Meta.Member
{
	public class Shopv : FormPage
	{
		protected TextBox txtUser;
		protected Button add,del;
		protected CheckBoxList user;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// 页面所有者是否拥有此页面的权限
			if (!Authentication.IsAdmin)
			{
				PageHelper.GoHistory();
			}
			if (!Authentication.IsAdmin)
			{
				Response.Redirect("default.aspx");
			}
			int adid = Authentication.AdminId;
			Shop shop = Meta.Contents.Accessor.GetContent("shop", adid) as Shop;
			//检查用户ID
			if (shop.UserId != Users.CurrentUser.UserId)
			{
				PageHelper.RedirectErrorPage("没有权限执行此操作！");
			}
			if (!this.Page.IsPostBack)
			{
				BoxBing();
			}
			add.Click += new EventHandler(add_Click);
			del.Click +=new EventHandler(del_Click);
		}

		void del_Click(object sender, EventArgs e)
		{
			List<string> l = new List<string>();
			foreach(ListItem item in user.Items)
			{
				if(item.Selected)
				{
					// Item values are user ids, as set by DataValueField in BoxBing.
					l.Add(item.Value);
				}
			}
			if(l.Count>0)
			{
				Authorize.Remove("shop", Authentication.AdminId, l.ToArray());
				BoxBing();
			}
		}

		void add_Click(object sender, EventArgs e)
		{
			User u = Users.GetUser(txtUser.Text);
			// Unknown users, anonymous users and the current user are refused.
			if (u != null && !u.IsAnonymousUser&& u.UserId!=Users.CurrentUser.UserId)
			{
				Authorize a = new Authorize();
				a.TypeCode = "shop";
				a.UserId = u.UserId;
				a.OwnerId = Users.CurrentUser.UserId;
				a.Rules = "";
				a.TypeId = Authentication.AdminId;
				Authorize.AddOrRemove(a, Data.ActionType.Add);
				BoxBing();
			}
			else
			{
				PageHelper.ShowDialog("操作失败，用户不合法。", this);
			}
		}

		protected void BoxBing()
		{
			// Each authorization record yields one user in list order; no duplicates are removed.
			List<object> list = Authorize.GetOrizeByOwner(Authentication.AdminId,"shop");
			List<User> users = new List<User>();
			foreach (Authorize item in list)
			{
				users.Add(Users.GetUser(item.UserId));
			}
			user.DataSource = users;
			user.DataTextField = "username";
			user.DataValueField = "userid";
			user.DataBind();
		}
	}
}

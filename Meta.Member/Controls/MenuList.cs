/*
 * Two admin controls over AppConfig. MenuList is a DataList of the config's menu items; each row
 * can edit its item, delete it, or add an app group to it, and the item is found by the row index.
 * AppTree lists every app group and the apps under it as a tree, and each node has a postback link
 * that flips its Enabled flag. Both reload AppConfig.GetConfig, change it, save it with
 * ConfigManager.SaveConfig, and rebind or rebuild from the saved config.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta;
using Meta.Passport;
using Meta.Controls;
using Meta.Web.UI;

namespace Meta.Member.Controls
{
	public class MenuList : DataList
	{
		protected override void OnItemCommand(DataListCommandEventArgs e)
		{
			base.OnItemCommand(e);
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				var app = AppConfig.GetConfig();
				// The row index is used as the index into app.Items, so the list must be bound to
				// app.Items in the same order.
				MenuItem mi = app.Items[e.Item.ItemIndex];
				
				if (e.CommandName == "e")
				{
					mi.Name = (e.Item.FindControl("tit") as TextBox).Text;
					mi.Url = (e.Item.FindControl("url") as TextBox).Text;
					mi.Enabled = (e.Item.FindControl("eb") as CheckBox).Checked;
					mi.UserGroup = (e.Item.FindControl("ug") as TextBox).Text;
					// Editing does not rebind; the row keeps showing the values that were just
					// posted.
					ConfigManager.SaveConfig(app);
				}
				else if(e.CommandName=="d")
				{
					app.Items.Remove(mi);
					ConfigManager.SaveConfig(app);
					DataSource = app.Items;
					DataBind();
				}
				else if(e.CommandName=="a")
				{
					AppGroup ai = new AppGroup();
					ai.Enabled = true;
					var title = (e.Item.FindControl("gtit") as TextBox);
					var code = (e.Item.FindControl("gcd") as TextBox);
					ai.Title = title.Text;
					ai.Coding = code.Text;
					// Both a title and a code are required; if either is empty, a dialog is shown
					// and nothing is saved.
					if (ai.Coding == "" || ai.Title == "")
					{
						PageHelper.ShowDialog("必须设置组名称和编码！", Page);
						return;
					}
					mi.Apps.Add(ai);
					ConfigManager.SaveConfig(app);

					// The boxes are cleared after saving so the next group starts empty.
					title.Text = "";
					code.Text = "";

					DataSource = app.Items;
					DataBind();
				}
			}
		}
		protected override void OnItemDataBound(DataListItemEventArgs e)
		{
			base.OnItemDataBound(e);
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				MenuItem mi = e.Item.DataItem as MenuItem;
				(e.Item.FindControl("tit") as TextBox).Text = mi.Name;
				(e.Item.FindControl("url") as TextBox).Text = mi.Url;
				(e.Item.FindControl("eb") as CheckBox).Checked = mi.Enabled;
				(e.Item.FindControl("ug") as TextBox).Text = mi.UserGroup;

				Button ok = e.Item.FindControl("ok") as Button;
				Button del = e.Item.FindControl("del") as Button;
				Button gadd = e.Item.FindControl("gadd") as Button;
				
				
				ok.CommandName = "e";
				del.CommandName = "d";
				gadd.CommandName = "a";
				GroupList gl = e.Item.FindControl("glist") as GroupList;
				// The item's row index is passed to the nested GroupList through its TabIndex.
				gl.TabIndex =(short) e.Item.ItemIndex;
				gl.DataSource = mi.Apps;
				gl.DataBind();
			}
		}
	}

	public class AppTree : TreeView 
	{
		AppConfig app;
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The admin check runs on every load; the tree is built from config only on the first
			// request and after each toggle.
			Admin.Validate(Page);
			if(!Page.IsPostBack)LoadData();
		}
		private void LoadData()
		{
			app = AppConfig.GetConfig();
			Nodes.Clear();
			foreach (var mi in app.Items)
			{
				foreach (AppGroup ai in mi.Apps)
				{
					// Group nodes use the group's Coding as their value, and app nodes use the
					// app's Name.
					TreeNode tn = new TreeNode(ResourceLoader.Replace(ai.Title), ai.Coding);
					tn.SelectAction = TreeNodeSelectAction.None;
					// The link posts back to this control with the group's Coding as argument; its
					// label reads Disable while the group is enabled and Enable otherwise.
					if (ai.Enabled) tn.Text=ResourceLoader.Replace(ai.Title)+" <a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, ai.Coding) + "\">"+ResourceLoader.GetString("Disable")+"</a>";
					else tn.Text = ResourceLoader.Replace(ai.Title) + " <a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, ai.Coding) + "\">"+ResourceLoader.GetString("Enable")+"</a>";
					Nodes.Add(tn);
					foreach (UserApp app in ai.Items)
					{
						TreeNode tn1 = new TreeNode(ResourceLoader.Replace(app.Name), app.Name);
						tn1.SelectAction = TreeNodeSelectAction.None;
						// App links carry "Coding:Name", e.g. "g1:blog", which RaisePostBackEvent
						// splits apart again.
						if (app.Enabled) tn1.Text = ResourceLoader.Replace(app.Name) + " <a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, ai.Coding + ":" + app.Name) + "\">"+ResourceLoader.GetString("Disable")+"</a>";
						else tn1.Text = ResourceLoader.Replace(app.Name) + " <a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, ai.Coding + ":" + app.Name) + "\">"+ResourceLoader.GetString("Enable")+"</a>";
						tn.ChildNodes.Add(tn1);
					}
				}
			}
			ExpandAll();
		}
		protected override void RaisePostBackEvent(string eventArgument)
		{
			app = AppConfig.GetConfig();
			// "g1:blog" splits into two parts and toggles that app, while an argument with no
			// colon toggles the group itself; if the group or app is not found, the method returns
			// without saving.
			string[] coding = eventArgument.Split(':');
			if (coding.Length > 1)
			{
				UserApp ua = app.GetApp(coding[0], coding[1]);
				if (ua == null) return;
				if (ua.Enabled) ua.Enabled = false;
				else ua.Enabled = true;
			}
			else
			{
				var ai = app.GetGroup(eventArgument);
				if (ai == null) return;
				if (ai.Enabled) ai.Enabled = false;
				else ai.Enabled = true;
			}
			ConfigManager.SaveConfig(app);
			// The tree is rebuilt so each link's label shows the new state.
			LoadData();
		}
	}
}

/*
 * Admin page for editing the user types held in MCConfig. A form adds a new type, and a repeater
 * shows one row per type. Each row can rename the type, set its review flag, root path and user
 * group, remove it, and add or delete its page templates. OnLoad checks admin rights, loads the
 * config into cfg and binds the grid on the first request. Each command handler changes cfg, saves
 * the whole config with ConfigManager.SaveConfig and rebinds the repeater to show the saved state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta;
using Meta.Data;
using Meta.Passport;
using Meta.Controls;
using Meta.Web.UI;

namespace Meta.Member
{
	public class ConfigEditor : FormPage
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Runs before any handler is wired, so the admin check covers every command on this
			// page.
			Admin.Validate(Page);
			addu.Click += new EventHandler(addu_Click);
			list.ItemDataBound += new RepeaterItemEventHandler(list_ItemDataBound);
			list.ItemCommand += new RepeaterCommandEventHandler(list_ItemCommand);

			// cfg is loaded on every request, postbacks included, because the click and
			// item-command handlers all edit this instance; "配置文件读取错误！" reports that the config
			// file could not be read.
			cfg = MCConfig.GetConfig();
			if (cfg == null) PageHelper.RedirectErrorPage("配置文件读取错误！");
			if (!IsPostBack)
			{
				var ets = EntityConfig.GetConfig().Items;
				foreach (var et in ets)
				{
					ucode.Items.Add(new ListItem(et.Name, et.Code));
				}
				GridDataBind();
			}
			global::Meta.Web.UI.SiteMap.AddNode("会员中心");
		}

		private void addu_Click(object sender, EventArgs e)
		{
			// A type is added only when both a name and an entity code are given; otherwise
			// nothing is saved.
			if (!string.IsNullOrEmpty(uname.Text) && !string.IsNullOrEmpty(ucode.Text))
			{
				cfg.AddType(uname.Text, ucode.SelectedValue, groups.SelectedId, rootpath.Text, ureview.Checked);
				ConfigManager.SaveConfig(cfg);
				GridDataBind();
			}
		}
		private void list_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			// Every button in a row carries its type's Id as CommandArgument, set in
			// list_ItemDataBound, and cfg.Get resolves that Id back to the type.
			int uid = TypeParse.ToInt(e.CommandArgument);
			if (e.CommandName == "addpg")
			{
				var temp = e.Item.FindControl("temp") as TextBox;
				var file = e.Item.FindControl("file") as TextBox;
				cfg.Get(uid).AddPage(temp.Text, file.Text);
			}
			else if (e.CommandName == "delpg")
			{
				var pg = e.Item.FindControl("pages") as CheckBoxList;
				var usert = cfg.Get(uid);
				foreach (ListItem li in pg.Items)
				{
					if (li.Selected)
						usert.Remove(TypeParse.ToInt(li.Value));
				}

			}
			else if (e.CommandName == "remut")
			{
				cfg.Remove(uid);
			}
			else if (e.CommandName == "updut")
			{
				var name = e.Item.FindControl("uname") as TextBox;
				var review = e.Item.FindControl("review") as CheckBox;
				var rootp = e.Item.FindControl("root") as TextBox;
				var ugs = e.Item.FindControl("ugs") as UserGroupDropDownList;
				var usert = cfg.Get(uid);
				usert.RootPath = rootp.Text;
				usert.UserGroup = ugs.SelectedId;
				usert.Review = review.Checked;
				usert.Name = name.Text;
			}
			// Reached for any command name, so even an unrecognised command re-saves the config
			// and rebinds.
			ConfigManager.SaveConfig(cfg);
			GridDataBind();
		}
		private void list_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Header, footer and separator rows carry no UserType and are skipped.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				var ut = e.Item.DataItem as UserType;
				var label = e.Item.FindControl("name") as Label;
				label.Text = ut.Id + "-" + ut.EntityCode;
				var name = e.Item.FindControl("uname") as TextBox;
				var review = e.Item.FindControl("review") as CheckBox;
				name.Text = ut.Name;
				review.Checked = ut.Review;
				var pg = e.Item.FindControl("pages") as CheckBoxList;
				var del = e.Item.FindControl("del") as Button;
				del.CommandArgument = ut.Id.ToString();
				del.CommandName = "delpg";
				var add = e.Item.FindControl("add") as Button;
				add.CommandArgument = ut.Id.ToString();
				add.CommandName = "addpg";
				var rem = e.Item.FindControl("rem") as Button;
				rem.CommandArgument = ut.Id.ToString();
				rem.CommandName = "remut";
				var rootp = e.Item.FindControl("root") as TextBox;
				rootp.Text = ut.RootPath;
				var ugs = e.Item.FindControl("ugs") as UserGroupDropDownList;
				ugs.SelectedId = ut.UserGroup;
				var upd = e.Item.FindControl("upd") as Button;
				upd.CommandArgument = ut.Id.ToString();
				upd.CommandName = "updut";

				// Types with Id 0 or 1 cannot be removed here, though their other row controls
				// stay usable.
				if (ut.Id < 2) rem.Enabled = false;
				add.Command += new CommandEventHandler(add_Command);
				foreach (var tp in ut.Pages)
				{
					// Each page is shown as "file[template]", e.g. "index.aspx[home]", with its Id
					// as the item value.
					pg.Items.Add(new ListItem(tp.Pagefile + "[" + tp.Template + "]", tp.Id.ToString()));
				}
			}
		}

		void add_Command(object sender, CommandEventArgs e)
		{

		}

		protected void GridDataBind()
		{
			list.DataSource = cfg.UserTypes;
			list.DataBind();
		}
		private MCConfig cfg;

		protected System.Web.UI.WebControls.Button addu;

		protected global::Meta.Web.UI.UserGroupDropDownList groups;

		protected System.Web.UI.WebControls.TextBox rootpath;

		protected System.Web.UI.WebControls.TextBox uname;

		protected System.Web.UI.WebControls.DropDownList ucode;

		protected System.Web.UI.WebControls.CheckBox ureview;

		protected System.Web.UI.WebControls.Repeater list;
	}
}

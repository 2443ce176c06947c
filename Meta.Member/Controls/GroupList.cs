/*
 * Editable list of the application groups inside one AppConfig menu item, chosen by this control's
 * TabIndex. Each row binds the group's title, code, enabled flag and user group into inputs, and
 * nests an AppList of its apps. Row commands edit the group (e), delete it (d) or add an app to it
 * (a). Each command saves the whole configuration through ConfigManager.
 */
namespace Meta.Member.Controls
{
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Meta;
    using Meta.Contents;
    using MenuItem = Meta.Member.MenuItem;
    using System.Xml.Serialization;
    using System.Xml.Schema;

    public class GroupList : DataList
    {
        /// <summary>
        /// Configuration is reloaded on every command, and the group is found by row position, so
        /// row order must match mi.Apps as it was bound.
        /// </summary>
        protected override void OnItemCommand(DataListCommandEventArgs e)
        {
            base.OnItemCommand(e);
            AppConfig app = AppConfig.GetConfig();
            // TabIndex serves as the menu item index here, not as keyboard order.
            MenuItem mi = app.Items[this.TabIndex];
            AppGroup g = mi.Apps[e.Item.ItemIndex];
            if (e.CommandName == "e")
            {
                g.Title = ((TextBox)e.Item.FindControl("tit")).Text;
                g.Coding = ((TextBox)e.Item.FindControl("cd")).Text;
                g.Enabled = ((CheckBox)e.Item.FindControl("eb")).Checked;
                g.UserGroup = ((TextBox)e.Item.FindControl("ug")).Text;
                ConfigManager.SaveConfig(app);
            }
            else if (e.CommandName == "d")
            {
                // Rebinding after removal keeps row indexes aligned with mi.Apps.
                mi.Apps.Remove(g);
                ConfigManager.SaveConfig(app);
                this.DataSource = mi.Apps;
                this.DataBind();
            }
            else if (e.CommandName == "a")
            {
                UserApp a = new UserApp();
                // The group is enabled whenever an app is added to it. This is saved only if
                // validation below passes.
                g.Enabled = true;
                TextBox atit = (TextBox)e.Item.FindControl("atit");
                TextBox aurl = (TextBox)e.Item.FindControl("aurl");
                TextBox acmd = (TextBox)e.Item.FindControl("acmd");
                TextBox aimg = (TextBox)e.Item.FindControl("aimg");
                TextBox acurl = (TextBox)e.Item.FindControl("acurl");
                a.Name = atit.Text;
                a.Url = aurl.Text;
                a.ImageUrl = aimg.Text;
                a.Command = acmd.Text;
                a.CommandUrl = acurl.Text;
                a.Enabled = true;
                // Name and page URL are required; otherwise a dialog is shown and nothing is
                // saved.
                if (a.Name == "" || a.Url == "")
                {
                    PageHelper.ShowDialog("必须设置应用名称和页面！", this.Page);
                    return;
                }
                g.Items.Add(a);
                ConfigManager.SaveConfig(app);
                // The inputs are cleared and the list rebound, so the new app appears in the
                // nested AppList.
                atit.Text = "";
                aurl.Text = "";
                acmd.Text = "";
                acurl.Text = "";
                aimg.Text = "";
                this.DataSource = mi.Apps;
                this.DataBind();
            }
        }

        protected override void OnItemDataBound(DataListItemEventArgs e)
        {
            base.OnItemDataBound(e);
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                AppGroup a = (AppGroup)e.Item.DataItem;
                ((System.Web.UI.WebControls.TextBox)e.Item.FindControl("tit")).Text = a.Title;
                ((System.Web.UI.WebControls.TextBox)e.Item.FindControl("cd")).Text = a.Coding;
                ((CheckBox)e.Item.FindControl("eb")).Checked = a.Enabled;
                ((TextBox)e.Item.FindControl("ug")).Text = a.UserGroup;
                Button ok = (Button)e.Item.FindControl("ok");
                Button del = (Button)e.Item.FindControl("del");
                Button add = (Button)e.Item.FindControl("aadd");
                // These command names are what OnItemCommand dispatches on.
                ok.CommandName = "e";
                del.CommandName = "d";
                add.CommandName = "a";
                AppList l = (AppList)e.Item.FindControl("alist");
                // The row index reaches the nested AppList through TabIndex, the same scheme this
                // list uses for menu items.
                l.TabIndex = (short)e.Item.ItemIndex;
                l.DataSource = a.Items;
                l.DataBind();
            }
        }
    }
}

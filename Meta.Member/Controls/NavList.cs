/*
 * Edits the navigation menu items of the site AppConfig in a DataList, where each row has name and
 * URL text boxes, a save button and a delete button. A command reloads the config, applies the
 * change to the item at the row's index, saves and rebinds. Row order must therefore match
 * config.Navigates.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Member.Controls
{
    public class NavList:DataList
    {
        protected override void OnItemCommand(DataListCommandEventArgs e)
        {
            base.OnItemCommand(e);
            AppConfig config = AppConfig.GetConfig();
            MenuItem item = config.Navigates[e.Item.ItemIndex];
            if (e.CommandName == "s")
            {
                // Save reads only this row's text boxes, so edits typed into other rows are not
                // stored by this command.
                item.Name = (e.Item.FindControl("tit") as TextBox).Text;
                item.Url= (e.Item.FindControl("url") as TextBox).Text;
            }
            else if(e.CommandName=="d")
            {
                config.Navigates.Remove(item);
            }
            // The config is saved for every command, including names other than s and d.
            ConfigManager.SaveConfig(config);
            this.DataSource = config.Navigates;
            this.DataBind();
        }

        protected override void OnItemDataBound(DataListItemEventArgs e)
        {
            base.OnItemDataBound(e);
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                MenuItem item = e.Item.DataItem as MenuItem;
                (e.Item.FindControl("tit") as TextBox).Text = item.Name;
                (e.Item.FindControl("url") as TextBox).Text = item.Url;
                Button del = e.Item.FindControl("del") as Button;
                Button ok = e.Item.FindControl("ok") as Button;
                del.CommandName = "d";
                ok.CommandName = "s";
            }
        }
    }
}

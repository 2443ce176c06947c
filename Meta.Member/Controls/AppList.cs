/*
 * Lists the user apps of one app group from the site AppConfig and lets each row toggle or delete
 * its app, saving the config at once. Two tab indexes find the group: the enclosing GroupList's
 * TabIndex picks the menu item, and this list's own TabIndex picks the group inside it. The row's
 * ItemIndex then picks the app, so rows must be bound in the same order as group.Items.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Passport;

namespace Meta.Member.Controls
{
    public class AppList:DataList
    {
        protected override void OnItemCommand(DataListCommandEventArgs e)
        {
            base.OnItemCommand(e);
            try
            {
                AppConfig config = AppConfig.GetConfig();
                // Parent.Parent is cast to GroupList; for example GroupList TabIndex 1, own
                // TabIndex 0 and row 2 edit config.Items[1].Apps[0].Items[2].
                int mi = (this.Parent.Parent as GroupList).TabIndex;
                MenuItem item = config.Items[mi];
                AppGroup group = item.Apps[TabIndex];
                UserApp app = group.Items[e.Item.ItemIndex];
                if (e.CommandName == "s")
                {
                    app.Enabled = !app.Enabled;
                }
                else if (e.CommandName == "d")
                {
                    group.Items.Remove(app);
                }
                // The config is saved for any command name, and the list is rebound so the new
                // state or the removed row shows immediately.
                ConfigManager.SaveConfig(config);
                this.DataSource = group.Items;
                this.DataBind();
            }
            catch { }
        }

        protected override void OnItemDataBound(DataListItemEventArgs e)
        {
            base.OnItemDataBound(e);
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                UserApp item = e.Item.DataItem as UserApp;
                (e.Item.FindControl("tit") as Label).Text = item.Name;
                (e.Item.FindControl("url") as Label).Text = item.Url;
                (e.Item.FindControl("img") as Label).Text = item.ImageUrl;
                (e.Item.FindControl("cmd") as Label).Text = item.Command;
                (e.Item.FindControl("cmdurl") as Label).Text = item.CommandUrl;
                (e.Item.FindControl("ena") as Label).Text = (item.Enabled ? "启用" : "禁止");
                (e.Item.FindControl("ug") as Label).Text = item.UserGroup;
                // Row buttons carry the command names OnItemCommand matches, s for the st toggle
                // and d for del; the toggle label names the opposite of the current state.
                LinkButton bt = e.Item.FindControl("st") as LinkButton;
                bt.Text = item.Enabled ? "禁止" : "启用";
                LinkButton del = e.Item.FindControl("del") as LinkButton;
                bt.CommandName = "s";
                del.CommandName = "d";
            }
        }
    }
}

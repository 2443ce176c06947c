/*
 * Lists the states that can be set on one content item, given by the query values "id" and "t": a
 * special sort row plus one row for each recommendation item the user may set. Each row has a
 * check box, the hours left and a set button. OnLoad loads the item into the `content` field and
 * checks channel permission; InitDataBind builds the rows; OnItemDataBound fills each row's
 * template controls. OnItemCommand applies the check box through ContentStateManager and to the
 * item's SortOrder or Recommends, then reloads `content` and rebinds.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;
using System.Web.UI;

namespace Meta.Web.UI
{
    public class ContentStateList : Repeater
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without the content item or the channel permission, the request goes to a
            // permission-denied message page and no rows are bound.
            Guid id = MContext.GetGuidFromQueryString("id");
            string conType = MContext.GetQueryString("t");
            content = Accessor.GetContent(conType, id);
            if (content == null || !Permissions.Validate(content.ChannelId, 6))
            {
                PageHelper.RedirectMessagePage("提示", "没有权限操作!");
                return;
            }
            // Rows are bound only on the first request; on postback the repeater rebuilds its rows
            // from view state, which the row commands rely on.
            if (!this.Page.IsPostBack)
            {
                this.InitDataBind();
            }
        }

        private void InitDataBind()
        {
            List<ListItem> stateItems = new List<ListItem>();
            
            // Value "0" marks the special sort row, which OnItemCommand treats as a SortOrder
            // change; every other value is a recommendation item id. The row starts checked when
            // SortOrder is positive.
            ListItem topItem = new ListItem("特别排序","0");
            topItem.Selected = content.SortOrder > 0;    
            stateItems.Add(topItem);

            //----加入其它状态

            string typeCode = "recom";
            // A channel's own RemType replaces the default enum type code "recom".
            if (!string.IsNullOrEmpty(content.Channel.RemType))
            {
                typeCode = content.Channel.RemType;
            }

            List<EnumItem> items = Dictionarys.GetDDEnums(typeCode);
            EnumType type = Dictionarys.GetDDType(typeCode);

            foreach (EnumItem item in items)
            {
                // A row is offered only when the user holds the permission keyed by the type ID
                // plus 20000 and the item id; for type ID 5 that key is 20005.
                if (Meta.Passport.Permissions.Validate(type.ID + 20000, item.Id))
                {
                    topItem = new ListItem(item.Code, item.Id.ToString());
                    // Recommends is a pipe-delimited list such as "|3|7|"; searching for "|3|"
                    // matches item 3 but never 13.
                    topItem.Selected = content.Recommends.IndexOf("|" + item.Id + "|") > -1;
                    stateItems.Add(topItem);
                }
            }


            this.DataSource = stateItems;
            this.DataBind();
        }

        protected override void OnItemDataBound(RepeaterItemEventArgs e)
        {
            base.OnItemDataBound(e);
            ListItem item = e.Item.DataItem as ListItem;
            ContentState state = ContentStateManager.GetState(content, TypeParse.ToInt(item.Value));

            CheckBox chk = e.Item.FindControl("check") as CheckBox;
            chk.Checked = item.Selected;
            chk.Text = item.Text;

            Label last = e.Item.FindControl("last") as Label;
            // Hours left are StartTime plus Hours minus now, to one decimal: a state started 10
            // hours ago with 24 hours shows "14". A lapsed state shows a negative number, and a
            // row with no state shows nothing.
            last.Text = state == null ? "" : ((state.StartTime.AddHours(state.Hours) - DateTime.Now).TotalHours).ToString("0.#");

            Button button = e.Item.FindControl("btset") as Button;
            button.CommandName = "set";
            // The row's value travels to OnItemCommand as the command argument.
            button.CommandArgument = item.Value.ToString();
        }

        protected override void OnItemCommand(RepeaterCommandEventArgs e)
        {
            // Repeats OnLoad's check, so a command does nothing on an item the user may not
            // change.
            if (content == null || !Permissions.Validate(content.ChannelId, 6))
            {
                return;
            }
            base.OnItemCommand(e);

            CheckBox chk = e.Item.FindControl("check") as CheckBox;
            TextBox txt = e.Item.FindControl("hour") as TextBox;

            int id = TypeParse.ToInt(e.CommandArgument);

            if (chk.Checked)
            {
                // 365*24 = 8760 hours, one year, is passed as the fallback for the hours text.
                int age = TypeParse.ToInt(txt.Text,365*24);
                //加入状态
                ContentStateManager.Set(this.content, id, age,false);
                // After the state is stored, SortOrder is set to 1 only when it is 0, so an
                // existing positive order is kept.
                if (id == 0)
                {
                    if (this.content.SortOrder == 0)
                    {
                        Accessor.PropertiesUpdate(this.content.ContentType, this.content.ContentId, new String[] { "SortOrder" }, new Object[] { 1 });
                    }
                }
                else
                {
                    // The id is appended only when "|id|" is missing, so Recommends gets no
                    // duplicates.
                    if (this.content.Recommends.IndexOf("|" + e.CommandArgument.ToString() + "|") < 0)
                    {
                        Accessor.AppedRecommends(this.content.ContentType, this.content.ContentId, new string[] { e.CommandArgument.ToString() });
                    }
                }
            }
            else
            {
                //去除状态
                ContentStateManager.Remove(ContentStateManager.GetState(content, id));
                // Removal mirrors setting: SortOrder goes back to 0 only when positive, and the id
                // is removed from Recommends only when present.
                if (id == 0)
                {
                    if (this.content.SortOrder > 0)
                    {
                        Accessor.PropertiesUpdate(this.content.ContentType, this.content.ContentId, new String[] { "SortOrder" }, new Object[] { 0 });
                    }
                }
                else
                {
                    if (this.content.Recommends.IndexOf("|" + e.CommandArgument.ToString() + "|") > -1)
                    {
                        Accessor.RemoveRecommends(this.content.ContentType, this.content.ContentId, new string[] { e.CommandArgument.ToString() });
                    }                    
                }
            }

            // Rebinding reflects the change; `content` is reloaded so the checks read the updated
            // item.
            content = Accessor.GetContent(MContext.GetQueryString("t"), MContext.GetGuidFromQueryString("id"));
            this.InitDataBind();
        }

        private Meta.Contents.Content content;
    }
}

/*
 * Renders the member navigation, inside a span, as a list of menu items from the application
 * config. Disabled items are dropped. An item with a UserGroup value is shown only when the
 * current user's group id appears in that comma-separated list, and an empty UserGroup shows it to
 * everyone.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

using Meta;
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;
using Meta.Formatting;

namespace Meta.Member.Controls
{
    public class Navigate:MetaDataList
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            List<MenuItem> mis=new List<MenuItem>();
            AppConfig app = AppConfig.GetConfig();
            UserGroup group = UserGroups.GetGroup(Users.CurrentUser.GroupId);
            foreach (MenuItem it in app.Navigates)
            {
                if (it.Enabled)
                {
                    if (!string.IsNullOrEmpty(it.UserGroup))
                    {
                        // Worked example: a UserGroup of "2,5" keeps the item for group 5 and
                        // skips it for group 3.
                        if (!StringHelper.InArray(group.GroupId.ToString(), it.UserGroup.Split(','), true))
                        {
                            continue;
                        } 
                    }

                    mis.Add(it);
                }
            }

            this.DataSource = mis;
            this.DataBind();
        }
    }
}

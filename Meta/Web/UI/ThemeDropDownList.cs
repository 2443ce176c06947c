/*
 * Drop-down that lists the site's current template theme followed by its descendant themes from
 * the theme dictionary, each indented by its level.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Contents.Tags;
using Meta.Data;
using Meta.Contents;
using System.Web; 


namespace Meta.Web.UI
{
    //主题列表
    public class ThemeDropDownList : DropDownList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Items are built only on the first request; on postbacks the list comes back from
            // view state.
            if (!Page.IsPostBack)
            {
                DataTextField = "code";
                DataValueField = "id";
                // When the configured theme has no dictionary entry, the list stays empty.
                EnumItem ddi = Dictionarys.GetDDItem(SiteConfig.GetConfig().TemplateTheme);
                if (ddi != null)
                {
                    Items.Add(new ListItem(ddi.Code, ddi.Id.ToString()));
                    List<EnumItem> eis = Dictionarys.GetChilds("theme", ddi.Id);
                    InsertItem(eis, HttpUtility.HtmlDecode("&nbsp;&nbsp;&nbsp;"));
                }
            }
        }

        /// <summary>
        /// Adds each child depth-first and recurses into its own children with three more
        /// non-breaking spaces. A root default with child blue and grandchild dark lists default,
        /// then blue indented once, then dark indented twice. Recursion ends where GetChilds
        /// returns an empty list.
        /// </summary>
        private void InsertItem(List<EnumItem> eis,string sp)
        {
            foreach(EnumItem ei in eis){
                Items.Add(new ListItem(sp + ei.Code, ei.Id.ToString()));
                List<EnumItem> eis2 = Dictionarys.GetChilds("theme", ei.Id);
                if (eis2.Count > 0)
                { 
                    InsertItem(eis2, sp + HttpUtility.HtmlDecode("&nbsp;&nbsp;&nbsp;"));
                } 
            }

        }
    }
}

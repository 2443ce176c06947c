/*
 * Fills a drop-down with content types from ContentConfig on every request, showing each item's
 * Name and submitting its Code. Just before rendering, each item's text is passed through
 * ResourceLoader.Replace. The selected code is read and written through IValue's Value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class ContentTypeList : System.Web.UI.WebControls.DropDownList, IValue
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (ListItem li in this.Items)
            {
                // This runs at render time, after binding and selection, so only the displayed
                // text changes and item values stay untouched.
                li.Text = ResourceLoader.Replace(li.Text);
            }
            base.Render(writer);
        }
        // 每次请求在 Init 中填充, 使所在编辑器在 Load 中绑定时已有选中的类型
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            {
                List<PluginItem> plugins = ContentConfig.GetConfig().Items;
                foreach (PluginItem item in plugins)
                {
                    this.Items.Add(new ListItem(item.Name, item.Code));
                }
            }
        }

        public void SetParam(object o)
        {
           
        }

        public object Value
        {
            get
            {
                return this.SelectedValue;
            }
            set
            {
                this.SelectedValue = value.ToString();
            }
        }
    }
}

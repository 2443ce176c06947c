/*
 * Offers a drop-down of colours in which each entry's value is a colour string and its background
 * is painted in that colour, headed by an empty-valued entry that shows NoneText. The colour list
 * and the none text live in view state and fall back to defaults. On first load DataBind fills the
 * items. On postback the background style is set again from each item's value, because list item
 * attributes are not kept across requests.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using System.ComponentModel;

namespace Meta.Controls
{
    /// <summary>
    /// ColorDropDownList 颜色下拉列表
    /// </summary>
    [ToolboxData("<{0}:ColorDropDownList runat=server></{0}:ColorDropDownList>")]
    [ToolboxBitmap(typeof(ColorDropDownList), "Resource.Control.bmp")]
    public class ColorDropDownList : DropDownList
    {
        /// <summary>
        /// Used whenever ColorList has not been set; each entry is applied directly as a CSS
        /// background colour.
        /// </summary>
        private string[] defalutColorList = { "#808000", "#00ff00", "#008080", "#00ffff", "#000080", "#0000ff", "#800080", "#ff00ff", "#800000", "#ff0000", "#808000", "#ffff00", "#ffffff", "#c0c0c0", "#808080", "#000000" };
        [Category("Appearance"), Bindable(true), DefaultValue(false)]
        public string[] ColorList
        {
            get
            {
                if (ViewState["ColorList"] != null)
                    return (string[])ViewState["ColorList"];
                else
                    return defalutColorList;
            }
            set
            {
                ViewState["ColorList"] = value;
            }
        }
        [Category("Appearance"), Bindable(true), DefaultValue(false)]
        public string NoneText
        {
            get
            {
                if (ViewState["NoneText"] != null)
                    return (string)ViewState["NoneText"];

                return ResourceLoader.GetString("Color");
            }
            set
            {
                ViewState["NoneText"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without a Page the else branch runs, so existing items are only restyled and nothing
            // is added.
            if (Page != null && !Page.IsPostBack)
            {
                this.DataBind();
            }
            else
            {
                foreach (ListItem li in Items)
                {
                    // The none entry has an empty value, so it stays unstyled.
                    if (li.Value != "")
                        li.Attributes.CssStyle["background-color"] = li.Value;
                }
            }
        }

        public override void DataBind()
        {
            // Appends to Items without clearing them: the none entry first with an empty value,
            // then one textless item per colour, so the 16-colour default list yields 17 items.
            this.Items.Add(new ListItem(this.NoneText, ""));
            ListItem item;
            foreach (string color in ColorList)
            {
                item = new ListItem("", color);
                item.Attributes.CssStyle.Add("background-color", color);
                Items.Add(item);
            }
        }
    }
}

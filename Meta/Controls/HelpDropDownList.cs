/*
 * Drop-down list that passes each item's text through ResourceLoader.Replace at render time. When
 * ControlID names another control under the same parent, it also copies the selected value into
 * that control's client element whenever the selection changes.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;

namespace Meta.Controls
{
    [ToolboxData("<{0}:HelpDropDownList runat=server></{0}:HelpDropDownList>"), ToolboxBitmap(typeof(Meta.Controls.ColorDropDownList), "Resource.Control.bmp")]
    public class HelpDropDownList : DropDownList
    {
        protected override void Render(HtmlTextWriter writer)
        {
            // The replaced text is written back into the items themselves, not just into the
            // output.
            foreach (ListItem item in Items)
            {
                item.Text = ResourceLoader.Replace(item.Text);
            }
            base.Render(writer);
        }

        /// <summary>
        /// 获取或设置控件名称。
        /// </summary>
        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public string ControlID
        {
            get
            {
                object value = ViewState["ControlID"];
                if (value != null)
                {
                    return (String)value;
                }
                return "";
            }

            set
            {
                ViewState["ControlID"] = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!string.IsNullOrEmpty(ControlID))
            {
                // If no control under the parent matches ControlID, no onchange script is added
                // and rendering continues normally.
                Control ctrl = Parent.FindControl(ControlID);
                if (ctrl != null)
                {
                    Attributes.Add("onchange", "document.getElementById('" + ctrl.ClientID + "').value=this.value");
                }
            }
            base.OnPreRender(e);
        }
    }
}

/*
 * Drop-down list that passes each item's text through ResourceLoader.Replace at render and can
 * call a named client function with the selected value on change. Through IValue, the selection is
 * read as an integer and written as a string.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 实现了IValue, OnRender From Resource 的DropDownList
    /// </summary>
    public class MetaDropDownList : DropDownList, IValue
    {
        /// <summary>
        /// 获取或设置OnChange Event的客户端名称.
        /// </summary>
        /// <value>The on change.</value>
        public string OnChange
        {
            get
            {
                object o = ViewState["OnChange"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["OnChange"] = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!string.IsNullOrEmpty(this.OnChange))
            {
                // The handler comes from ViewState and is added after base prerender, so an
                // OnChange of pick yields onchange="pick(this.value)".
                Attributes.Add("onchange", OnChange + "(this.value)");
            }
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            foreach (ListItem i in Items)
            {
                // Item texts are overwritten in place before the base class renders them.
                i.Text = ResourceLoader.Replace(i.Text);
            }
            base.Render(writer);
        }

        #region IValue 成员

        /// <summary>
        /// 添加参数
        /// </summary>
        public void SetParam(object o)
        {

        }
        /// <summary>
        /// 获取或设置值
        /// </summary>
        public object Value
        {
            get
            {
                // The selected value string is converted by TypeParse.ToInt.
                return TypeParse.ToInt(SelectedValue);
            }
            set
            {
                // null is passed on as the empty string; anything else goes through ToString, so
                // setting 3 selects by the value "3".
                SelectedValue = value == null ? "" : value.ToString();
            }
        }

        #endregion
    }
}

/*
 * Check box whose label text passes through ResourceLoader.Replace at render. It can call a named
 * client function with the checked state on click, and it reads and writes its state as an object
 * through IValue.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 实现了IValue, OnRender From Resource 的CheckBox.
    /// </summary>
    public class MetaCheckBox : CheckBox, IValue
    {
        /// <summary>
        /// 获取或设置OnChange Event的客户的端名.
        /// </summary>
        /// <value>The on change.</value>
        public string OnChange
        {
            get
            {
                // Stored in ViewState; an empty name means no onclick is added.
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
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // The replaced text is written back into Text before the base class renders it.
            Text = ResourceLoader.Replace(Text);
            // The onclick is added before the base render reads the attributes, so it is there
            // from the first render on.
            if (!string.IsNullOrEmpty(OnChange))
            {
                // With OnChange set to toggle, the box renders onclick="toggle(this.checked)".
                Attributes.Add("onclick", OnChange + "(this.checked)");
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
                return Checked;
            }
            set
            {
                // null gives false, as does every value other than a bool, a string equal to true
                // in any case, or a value whose text is 1. The int 1 and the string TRUE check the
                // box, while yes, 0 or 2 clear it.
                if (value == null)
                {
                    Checked = false;
                }
                else
                {
                    if (value.GetType() == typeof(bool))
                    {
                        Checked = (bool)value;
                    }
                    else
                    {
                        string v = value.ToString();
                        if(v.ToLower()=="true" || v=="1")
                        {
                            Checked = true;
                        }
                        else
                        {
                            Checked = false;
                        }
                    }
                }

            }
        }

        #endregion
    }
}

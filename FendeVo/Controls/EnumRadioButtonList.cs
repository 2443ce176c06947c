/*
 * Radio button list whose items come from Enumerations.GetEnums for the EnumType name, bound to
 * each item's text and id. On the first load it binds and selects the first item. The selection is
 * read and written as an integer id through SelectedId, which backs the IValue Value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Collections.Generic;
using Meta.Web.Common;

namespace FendeVo.Controls
{
    /// <summary>
    /// 枚举绑定类
    /// </summary>
    public class EnumRadioButtonList : RadioButtonList, IValue
    {
        /// <summary>
        /// Empty; any parameter passed is ignored.
        /// </summary>
        public void SetParam(object o) { }
        /// <summary>
        /// 枚举类型
        /// </summary>
        public string EnumType
        {
            get
            {
                object o = ViewState["EnumType"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["EnumType"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Binds only on the first request; on postback the items and selection come back from
            // view state.
            if (!Page.IsPostBack)
            {
                this.DataBind();
                if (this.Items.Count > 0)
                {
                    // Preselects the first item, so a value is always chosen when there are items.
                    this.SelectedIndex = 0;
                }
            }
        }

        public override void DataBind()
        {
            // These field names must match the property names of EnumItem.
            this.DataTextField = "text";
            this.DataValueField = "id";
            List<EnumItem> enums=Enumerations.GetEnums(EnumType);
            this.DataSource = enums;
            base.DataBind();
        }

        public int SelectedId
        {
            get
            {
                string s=this.SelectedValue;
                if (!string.IsNullOrEmpty(s))
                {
                    // Throws if the selected value is not an integer; returns -1 when nothing is
                    // selected.
                    return int.Parse(s);
                }
                return -1;
            }
            set
            {
                this.SelectedValue = value.ToString();
            }
        }

        public System.Web.UI.Control GetControl()
        {
            return this;
        }


        #region IValue 成员

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                // value must be a boxed int; any other type throws on the cast.
                SelectedId = (int)value;
            }
        }

        #endregion
    }
}

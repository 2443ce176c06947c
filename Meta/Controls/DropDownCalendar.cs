/*
 * Turns a text box into a date picker. The client function show_cele_date, loaded from the
 * embedded calendar.js resource, opens on focus with the allowed range. Value converts between the
 * box text and a DateTime, and the same value is also exposed untyped through IValue.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace Meta.Controls
{
    /// <summary>
    /// 下拉日期组件
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(DropDownCalendar), "Resource.Control.bmp")]
    [ToolboxData("<{0}:DropDownCalendar runat=server></{0}:DropDownCalendar>")]
    public class DropDownCalendar : TextBox, IValue
    {
        protected override void OnPreRender(EventArgs e)
        {
            // Registering the resource during prerender makes show_cele_date available to the
            // onfocus handler written at render.
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Meta.Controls.Resources.calendar.js");
            base.OnPreRender(e);
        }

        #region 相关属性

        [Category("Behavior")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public DateTime Value
        {
            // Reading parses Text, passing DateTime.Now to TypeParse.ToDateTime. Writing keeps
            // only the date in yyyy-MM-dd, so any time of day set here is lost on the next read.
            get { return TypeParse.ToDateTime(Text, DateTime.Now); }
            set { Text = value.ToString("yyyy-MM-dd"); }
        }

        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute), Category("Behavior")]
        public DateTime MinValue
        {
            get
            {
                // Range bounds live in ViewState and fall back to fixed defaults when unset.
                // Nothing here checks that MinValue precedes MaxValue or that Value lies between
                // them.
                object o = ViewState["MinValue"];
                if (o != null)
                {
                    return (DateTime)o;
                }
                return new DateTime(1900, 1, 1);
            }
            set
            {
                ViewState["MinValue"] = value;
            }
        }
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute), Category("Behavior")]
        public DateTime MaxValue
        {
            get
            {
                object o = ViewState["MaxValue"];
                if (o != null)
                {
                    return (DateTime)o;
                }
                return new DateTime(2029, 12, 31);
            }
            set
            {
                ViewState["MaxValue"] = value;
            }
        }

        #endregion

        #region 渲染

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The range goes to the client as two yyyy-MM-dd strings, and the text box itself is
            // passed as both the first and the last argument.
            writer.AddAttribute("onfocus",
                string.Format("show_cele_date(this,'{0}','{1}',this)",
                MinValue.ToString("yyyy-MM-dd"), MaxValue.ToString("yyyy-MM-dd")));
            base.AddAttributesToRender(writer);
        }
        #endregion

        #region 检验

        /// <summary>
        /// Untyped access for IValue: the setter runs any object through TypeParse.ToDateTime
        /// before the typed Value setter formats it.
        /// </summary>
        object IValue.Value
        {
            get { return Value; }
            set { Value = TypeParse.ToDateTime(value); }
        }

        #endregion

        /// <summary>
        /// 添加参数
        /// </summary>
        public void SetParam(object o)
        {
        }
    }
}

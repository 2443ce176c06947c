/*
 * A validator that accepts a field only when its value is non-empty and, if a pattern is set, the
 * whole value matches that pattern. On the server, EvaluateIsValid does the check from the value
 * that BaseValidator reads off ControlToValidate. In uplevel browsers, the embedded validator2.js
 * does the same check. That script finds the function and the pattern through expando attributes
 * written at render time. A startup script, emitted once per page, passes it three image URLs
 * through _FieldValidator.Init.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Drawing;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace Meta.Controls
{
    [ToolboxBitmap(typeof(FieldValidator), "Resource.Control.bmp")]
    [ToolboxData("<{0}:FieldValidator runat=server></{0}:FieldValidator>")]
    public class FieldValidator : BaseValidator
    {
        #region Field

        [DefaultValue(""), PersistenceMode(PersistenceMode.Attribute), Category("Appearance")]
        public string ValidationExpression
        {
            get
            {
                // Returns an empty string when unset, and then EvaluateIsValid only checks that
                // the field is non-empty.
                object value = this.ViewState["ValidationExpression"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                this.ViewState["ValidationExpression"] = value;
            }
        }

        #endregion

        #region Method

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // CSS visibility:hidden hides the element but keeps its layout space, unlike
            // display:none.
            Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
            Page.ClientScript.RegisterClientScriptResource(typeof(FieldValidator), "Meta.Controls.Resources.validator2.js");

            #region 注册文件中的js

            // The key check means a page with several of these validators emits the Init script
            // only once.
            if (!Page.ClientScript.IsStartupScriptRegistered(this.GetType(), "fields_join"))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<script type='text/javascript'>");
                sb.AppendLine("_FieldValidator.Init('" + Page.ClientScript.GetWebResourceUrl(typeof(FieldValidator), "Meta.Controls.Resources.accept.png") + "','" + Page.ClientScript.GetWebResourceUrl(typeof(FieldValidator), "Meta.Controls.Resources.information.png") + "','" + Page.ClientScript.GetWebResourceUrl(typeof(FieldValidator), "Meta.Controls.Resources.alert.png") + "');");
                sb.AppendLine("</script>");
                Page.ClientScript.RegisterStartupScript(this.GetType(), "fields_join", sb.ToString());
            }
            #endregion
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // Only uplevel rendering gets the expandos, so downlevel requests are validated by
            // EvaluateIsValid on postback alone.
            if (base.RenderUplevel)
            {
                Page.ClientScript.RegisterExpandoAttribute(base.ClientID, "evaluationfunction", "_FieldValidator.EvaluateIsValid");
                Page.ClientScript.RegisterExpandoAttribute(base.ClientID, "validationexp", ValidationExpression);
                Page.ClientScript.RegisterExpandoAttribute(base.ClientID, "validateType", "fieldValidator");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Text and ErrorMessage are passed through ResourceLoader.Replace on every load,
            // before validation and rendering use them.
            Text = ResourceLoader.Replace(Text);
            ErrorMessage = ResourceLoader.Replace(ErrorMessage);
        }

        protected override bool EvaluateIsValid()
        {
            try
            {
                string controlToValidateValue = base.GetControlValidationValue(base.ControlToValidate);
                // An empty value fails, so this validator also acts as a required-field check.
                if (string.IsNullOrEmpty(controlToValidateValue)) //如果文本框控价内容是空的
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(this.ValidationExpression))
                {
                    Match m = Regex.Match(controlToValidateValue, this.ValidationExpression);
                    // The match must start at index 0 and cover the full length. For example,
                    // pattern \d+ against "12a" matches "12" at 0 with length 2, not 3, so the
                    // result is false.
                    return m.Success && m.Index == 0 && m.Length == controlToValidateValue.Length;
                }
                return true;
            }
            catch
            {
                // Any exception, such as an invalid pattern throwing in Regex.Match, counts as an
                // invalid value.
                return false;
            }
        }

        #endregion
    }
}

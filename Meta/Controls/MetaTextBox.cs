/*
 * Text box that keeps ValidationExpression in view state and, when it is non-empty, renders it as
 * an HTML pattern attribute after the base attributes, so the browser checks the input; Value
 * reads and writes Text.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 文本框; ValidationExpression 输出为 pattern 属性, 由浏览器校验输入
    /// </summary>
    public class MetaTextBox : TextBox, IValue
    {
        public string ValidationExpression
        {
            get { return ViewState["ValidationExpression"] as string; }
            set { ViewState["ValidationExpression"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(ValidationExpression))
                writer.AddAttribute("pattern", ValidationExpression);
        }

        #region IValue 成员

        public object Value
        {
            get { return Text; }
            // A null value becomes an empty string.
            set { Text = value == null ? "" : value.ToString(); }
        }

        public void SetParam(object o)
        {
        }
        #endregion
    }
}

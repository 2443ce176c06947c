/*
 * A TextBox exposed through IValue: GetControl returns the box itself, and Value reads Text and
 * writes any object through ToString, storing an empty string for null. SetParam ignores its
 * argument.
 */
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;


namespace Meta.Web.Common
{
    public class MetaTextBox : TextBox,IValue
    {
        public void SetParam(object o) { }

        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }
        public object Value
        {
            get {
                return this.Text;
            }
            set {
                this.Text = value == null ? "" : value.ToString();
            }
        }
        #endregion
    }
}

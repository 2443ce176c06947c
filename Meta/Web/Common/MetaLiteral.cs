/*
 * Shows any value as literal text through IValue; setting null keeps the previous text, and
 * reading returns the current Text.
 */
namespace Meta.Web.Common
{
    public class MetaLiteral : System.Web.UI.WebControls.Literal, Meta.Controls.IValue
    {
        public void SetParam(object o) { }
        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return this.Text;
            }
            set
            {
                if (value != null)
                {
                    this.Text = value.ToString();
                }
            }
        }

        #endregion
    }
}

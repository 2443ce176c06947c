/*
 * A hyperlink exposed through IValue, whose Value is the link's display text.
 */
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;



namespace Meta.Web.Common
{
    public class MetaHyperLink:HyperLink,IValue
    {
        public void SetParam(object o) { }

        #region IValue 成员

        public Control GetControl()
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
                // Null leaves the text as it was; any other value is stored through ToString, e.g.
                // 5 becomes "5".
                if (value != null)
                    this.Text = value.ToString();
            }
        }
        #endregion
    }
}

/*
 * Shows the text of one enumeration item, given the item's id through IValue.Value; reading Value
 * always returns an empty string.
 */
namespace Meta.Web.Common
{
    public class EnumerationLiteral : System.Web.UI.WebControls.Literal, Meta.Controls.IValue
    {
        public void SetParam(object o) { }
        public bool LongText
        {
            get
            {
                object obj = ViewState["longtext"];
                if (obj != null)
                {
                    return (bool)obj;
                }
                return false;
            }
            set
            {
                ViewState["longtext"] = value;
            }
        }

        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return "";
            }
            set
            {
                if (value != null)
                {
                    // A value that won't parse leaves v at -1, which is still looked up; when no
                    // item comes back, Text keeps its previous content.
                    int v = -1;
                    try
                    {
                        v = int.Parse(value.ToString());
                    }
                    catch
                    {
                    }

                    EnumItem item = Enumerations.GetEnumItem(v);
                    if (item != null)
                    {
                        // LongText switches from the item's own text to its path string, which
                        // Enumerations.GetPathString builds with a space separator.
                        if (!LongText)
                        {
                            this.Text = item.Text;
                        }
                        else
                        {
                            this.Text = Enumerations.GetPathString(item, true, " ");
                        }
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * A literal whose text passes through ResourceLoader.Replace as it renders, with IValue reading
 * and setting that text.
 */
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    public class MetaLiteral : Literal, IValue
    {
        protected override void Render(HtmlTextWriter writer)
        {
            // Render runs after view state is saved, so the replaced text is not kept for the next
            // postback.
            Text = ResourceLoader.Replace(Text);
            base.Render(writer);
        }
        #region IValue 成员

        public object Value
        {
            get
            {
                return Text;
            }
            set
            {
                if (value != null)
                    Text = value.ToString();
            }
        }

        public void SetParam(object o){}

        
        #endregion
    }
}

/*
 * Exposes a hyperlink's text through IValue and passes that text through ResourceLoader.Replace
 * just before rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    public class MetaHyperLink : HyperLink, IValue
    {
        #region IValue 成员

        protected override void Render(HtmlTextWriter writer)
        {
            this.Text = ResourceLoader.Replace(this.Text);
            base.Render(writer);
        }

        public object Value
        {
            get
            {
                return this.Text;
            }
            set
            {
                // A null assignment is ignored and leaves the current text.
                if (value != null)
                {
                    this.Text = value.ToString();
                }
            }
        }

        public void SetParam(object o)
        {
        }

        #endregion
    }
}

/*
 * Label that runs its text through ResourceLoader.Replace before rendering and exposes that text
 * through IValue; setting Value to null leaves Text unchanged, and SetParam does nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    public class MetaLabel : Label, IValue
    {
        protected override void Render(HtmlTextWriter writer)
        {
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

        public void SetParam(object o)
        {

        }
        #endregion
    }
}

/*
 * A button whose caption passes through ResourceLoader.Replace just before rendering and which
 * exposes that caption through IValue.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Security.Permissions;

namespace Meta.Controls
{
    public class MetaButton : Button, IValue
    {
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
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
                // Null is ignored, leaving the caption as it was.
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

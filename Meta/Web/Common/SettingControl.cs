/*
 * A Literal that shows a configuration value: SetKey, kept in ViewState, names the setting. At
 * render time the text is replaced by GeneralConfig's value for that key.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Meta.Web.Configuration;
using Meta;
using System.Web.UI.WebControls;


namespace Meta.Web.Common
{
    public class SettingControl:Literal
    {

        public string SetKey
        {
            get {
                object o = this.ViewState["SetKey"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set {               
                this.ViewState["SetKey"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {

            // With no key, the literal renders whatever Text it already has.
            if (!string.IsNullOrEmpty(this.SetKey))
            {
                this.Text = GeneralConfig.GetValue(this.SetKey);
            }
            base.Render(writer);
        }
    }
}

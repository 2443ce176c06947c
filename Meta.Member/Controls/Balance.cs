/*
 * Shows the current user's account balance as text, formatted with the Format pattern, which is
 * kept in view state and defaults to 0.00.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Member.Controls
{
    public class Balance : Literal
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The balance is read again on every load, postbacks included.
            this.Text = Meta.Passport.Users.Balance(Meta.Passport.Users.CurrentUser.UserId).ToString(Format);
        }

        public string Format
        {
            get
            {
                object obj = this.ViewState["Format"];
                if (obj != null)
                    return (string)obj;
                return "0.00";
            }
            set
            {
                this.ViewState["Format"] = value;
            }
        }
    }
}

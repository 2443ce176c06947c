/*
 * Displays a user's account details through an object view template, for the userid in the query
 * or, without one, for the signed-in user. After the base class binds the user,
 * AttachChildControls turns the raw state number and the online value into localized strings.
 */
using System;
using System.Text;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using System.Web.UI;

using System.Web.UI.WebControls;
using Meta.Web.Configuration;

namespace Meta.UC.Controls
{
    public class UserView : Meta.Web.Controls.ObjectViewControl
    {
        

        public UserView()
        {
            this.FileUrl = "skins/ucenter/userview.ascx";
        }

        protected override object CreateObject()
        {
            Meta.Web.CurrentContext c = MContext.Current;

            int userId = c.GetIntFromQueryString("userid");    
            if (userId == -1)
            {
                // Showing your own record requires a login; a user looked up by id goes through no
                // such check here.
                Permissions.CheckLogin();
                return c.User;
            }

            
            return Users.GetUser(userId);
        }

        protected override void AttachChildControls()
        {
            base.AttachChildControls();

            Literal litState = this.FindControl("state") as Literal;
            if (litState != null && !string.IsNullOrEmpty(litState.Text))
            {
                // The bound state text must be an integer: it is mapped to its ApproveState name
                // and then to a resource key, e.g. a value whose name is Name gives "state_Name";
                // non-numeric text makes int.Parse throw.
                string sstate = System.Enum.GetName(typeof(ApproveState), int.Parse(litState.Text));
                litState.Text= MContext.GetString("state_"+sstate);
            }

            Literal litIsOnline = this.FindControl("isonline") as Literal;
            if (litIsOnline != null)
            {
                // The bound online text is itself used as a resource key and replaced by the
                // string it looks up.
                litIsOnline.Text = MContext.GetString(litIsOnline.Text);
            }
        }
    }
}

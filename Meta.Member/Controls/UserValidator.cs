/*
 * Checks over an ASP.NET callback whether a user name is free to register. The client sends the
 * name, RaiseCallbackEvent stores one of three messages in msg, and GetCallbackResult returns it
 * in the same request.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Member.Controls
{
    public class UserValidator : CallbackValidator,System.Web.UI.ICallbackEventHandler
    {
        protected override void Render(HtmlTextWriter writer)
        {
            // Resource placeholders in Text are expanded just before rendering, so values set at
            // any earlier stage are covered.
            this.Text = ResourceLoader.Replace(this.Text);

            base.Render(writer);
        }

        string msg="";

        public string TrueMessage
        {
            set
            {
                this.ViewState["TrueMessage"] = value;
            }
            get
            {
                object tm = this.ViewState["TrueMessage"];
                if (tm != null)
                    return (string)tm;

                // Without a ViewState value, the message is read from resources each time the
                // property is used.
                return ResourceLoader.GetString("Users Can Register");
            }
        }

        public string FalseMessage
        {
            set
            {
                this.ViewState["FalseMessage"] = value;
            }
            get
            {
                object tm = this.ViewState["FalseMessage"];
                if (tm != null)
                    return (string)tm;

                return ResourceLoader.GetString("Sorry! The user name already exists!");
            }
        }

        public string GetCallbackResult()
        {
            return this.msg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            if (string.IsNullOrEmpty(eventArgument))
            {
                this.msg = ResourceLoader.GetString("Username", " can't for empty");
            }
            else
            {
                User user = Users.GetUser(eventArgument);

                // A name counts as free when no user is found or only the anonymous user comes
                // back.
                if (user == null || user.IsAnonymousUser)
                {
                    this.msg = this.TrueMessage;
                }
                else
                {
                    this.msg = this.FalseMessage;
                }
            }
        }
    }
}

/*
 * Signs users in with forms authentication and also notifies every enabled passport provider
 * listed in PassportConfiguration. On each load, every enabled provider gets a Get call. When the
 * query string carries t, providers receive an empty Set and the user is redirected to the space
 * page. On click, providers first receive the typed credentials and cookie lifetime; then the user
 * is validated, checked for general status, given an auth cookie, and sent to the space page by a
 * client script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace Meta.UC.Controls
{
	public class Login : BaseTemplateControl
	{
		TextBox txtUsername;
		TextBox txtPassword;

		Button btLogin;
        DropDownList cookietime;

		public Login()
		{
			this.FileUrl = "skins/ucenter/login.ascx";
		}

        protected override void AttachChildControls()
        {

            PassportConfiguration config = PassportConfiguration.GetConfig;
            // A provider is called only when passport is enabled both globally and on that item,
            // and a provider whose GetAssembly is null is skipped.
            if (config.Enable)
            {
                List<Passport> Items = config.Items;
                foreach (Passport p in Items)
                {
                    if (p.Enable)
                    {
                        IPassport ipr = p.GetAssembly;
                        if (ipr != null)
                        {
                          ipr.Get(PassportKey.None);
                        }
                    }
                }

                string type = MContext.Current.GetQueryString("t");
                if (!string.IsNullOrEmpty(type))
                {
                    // The empty Set goes to each enabled provider up to and including the first
                    // whose Type equals t. With providers A, B, C and t=B, A and B receive it and
                    // C does not. If nothing matches, all of them receive it.
                    bool typeFound = false;
                    string token = "";
                    foreach (Passport p in Items)
                    {
                        if (p.Enable)
                        {
                            IPassport ipr = p.GetAssembly;
                            if (ipr != null)
                            {
                                if (!typeFound)
                                {
                                    if (p.Type == type)
                                    {
                                        typeFound = true;
                                    }

                                    ipr.Set(PassportKey.None, "", "", 0, ref token);
                                }
                            }
                        }
                    }
                    // The redirect happens whether or not any provider matched t.
                    this.Context.Response.Redirect(Urls.GetUrl("space"));
                }
            }

            this.txtUsername = this.FindControl("txtUsername") as TextBox;
            this.txtPassword = this.FindControl("txtPassword") as TextBox;
            this.btLogin = this.FindControl("btLogin") as Button;
            this.cookietime = this.FindControl("cookietime") as DropDownList;
            // The skin must contain btLogin and a cookietime list whose values are integer text,
            // since the click handler parses them.
            this.btLogin.Click += new EventHandler(btLogin_Click);

        }
      
		private void btLogin_Click(object sender, EventArgs e)
		{
            PassportConfiguration config = PassportConfiguration.GetConfig;
            string token = "";
            if (config.Enable)
            {
                List<Passport> Items = config.Items;
                foreach (Passport p in Items)
                {
                    if (p.Enable)
                    {
                        IPassport ipr = p.GetAssembly;
                        if (ipr != null)
                        {
                            // Providers receive the credentials before local validation, so they
                            // are called even when the login then fails.
                            ipr.Set(PassportKey.None, this.txtUsername.Text, this.txtPassword.Text, int.Parse(this.cookietime.SelectedValue), ref token);
                        }
                    }
                }
            }

			if (!Users.ValidateUser(txtUsername.Text, txtPassword.Text))
			{
                //失败
                Messages.RedirectErrorPage("对不起,登录失败,请重新登录");
			}
			else
			{
				User user = Users.GetUser(txtUsername.Text);
				if (user != null)
				{
					Meta.Web.CurrentContext context = MContext.Current;
                    // Only users in general status may continue. The return stops anyone else
                    // before an auth cookie is issued.
                    if (user.State != (int)UserStatus.General)
                    {
                        Messages.RedirectErrorPage("会员未通过审核，请与管理员联系!");
                        return;
                    }

					// The value "0" gives a session cookie. Any other value is a lifetime in
					// seconds, so 3600 makes the cookie expire one hour from now.
					if (this.cookietime.SelectedValue == "0")
					{
						FormsAuthentication.SetAuthCookie(this.txtUsername.Text, false);
					}
					else
					{
						FormsAuthentication.SetAuthCookie(this.txtUsername.Text, true);
						int expires = int.Parse(this.cookietime.SelectedValue);
						this.Context.Response.Cookies[FormsAuthentication.FormsCookieName].Expires = DateTime.Now.AddSeconds(double.Parse(this.cookietime.SelectedValue));

					}
					context.User = user;
                    // Navigation is done by a script written into the response rather than by a
                    // server redirect, so the cookie set above travels with this response.
                    this.Context.Response.Write("<script type =\'text/javascript\'>  window.location.href ='" + this.ResolveUrl(Urls.GetUrl("space")) + "'</script>");

				}
			}
		}
	}
}

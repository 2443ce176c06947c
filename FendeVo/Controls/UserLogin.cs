/*
 * Template login box. Logged-in users get the template at LogedUrl, which shows their name with a
 * title. Other users get user and password boxes and an image button. Clicking it validates the
 * credentials, checks the account state, sets the forms cookie and redirects back.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for UserLogin.
	/// </summary>
	public class UserLogin:BaseTemplateControl
	{
		private TextBox txtUser;
		private TextBox txtPassword;
		private ImageButton btLogin;

		protected override void  OnLoad(EventArgs e)
		{
			if(MContext.Current.IsAuthenticated)
			{
				// FileUrl is changed before base.OnLoad runs. If LogedUrl is unset, FileUrl
				// becomes empty.
				FileUrl = LogedUrl;
			}
			base.OnLoad (e);
		}

		protected override void  AttachChildControls()
		{
			
			if(MContext.Current.IsAuthenticated)
			{
				
				Literal userInfo = FindControl("userInfo") as Literal;
				User user = MContext.Current.User;
				
				Profile p = Meta.UC.ProfileAccess.GetProfile(user.UserId);
				// The real name is preferred, with the user name as fallback. Sex 1 appends the
				// male title, and any other value appends the female one.
				userInfo.Text = string.IsNullOrEmpty(p.RealName) ? user.UserName : p.RealName;
				if(p.Sex==1)userInfo.Text += "先生";
				else userInfo.Text += "女士";
				
			
			}
			else
			{

				txtUser = (TextBox)FindControl("txtUser");
				txtPassword = (TextBox)FindControl("txtPassword");
				btLogin = (ImageButton)FindControl("btLogin");
				// The handler is wired only for visitors who are not logged in, and the template
				// must contain all three controls.
				btLogin.Click+=new ImageClickEventHandler(btLogin_Click);
			}
		}

		

		private void btLogin_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			 
			string msg = ""; 
			if (!Users.ValidateUser(txtUser.Text, txtPassword.Text)) 
			{
				msg = "会员名或密码错误!";
			}
			else 
			{
				
				Meta.Web.CurrentContext context = MContext.Current;
				context.User = Users.GetUser(txtUser.Text);
				context.UserName = txtUser.Text;

				// Only state 1 may log in. For a refused user the context user is already set, but
				// no cookie is issued.
				if(context.User.State!=1)
				{
					msg = "会员未通过审核，请与管理员联系!";
				}
				else
				{
					System.Web.Security.FormsAuthentication.SetAuthCookie(txtUser.Text, false);
				
					// Redirecting to the same URL makes the next request carry the new cookie, so
					// the logged-in template is shown.
					MContext.Current.Redirect(Page.Request.Url.ToString());
				}
			}
			if(msg.Length>0)
			{
				// A dialog is shown only when validation or the state check failed.
				Messages.ShowDialog(msg);
			}
		}


		public string LogedUrl
		{
			get{
				object v = ViewState["LogedUrl"];
				if(v!=null)
					return (string)v;
				return "";

			}
			set{
				ViewState["LogedUrl"]=value;
			}
		}

	}
}

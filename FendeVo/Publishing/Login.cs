/*
 * Back-office login form whose CustomValidator calls ServerValidate. That method runs a chain of
 * checks and stops at the first failure, setting that check's own error message. Only when every
 * check passes does it set the forms authentication cookie and send the user to the admin folder.
 */
using System.Web;
using System.Web.Security;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;

namespace FendeVo.Publishing
{
	/// <summary>
	///		后台登录控件
	/// </summary>
    public class Login : BaseTemplateControl
	{


		private TextBox txtUser,txtPassword;
		private TextBox txtValidate;
		private CustomValidator loginValidator;
		private Meta.Web.Controls.ValidateCode validateCode;

		/// <summary>
		///		构造函数
		/// </summary>
        public Login()
		{
			this.FileUrl="skins/login.ascx";
		}

		#region 重载的事件
		/// <summary>
		///		初始化控件
		/// </summary>
        protected override void AttachChildControls()
		{
			txtUser=(TextBox)this.FindControl("txtUser");
			txtPassword=(TextBox)this.FindControl("txtPassword");
			txtValidate=this.FindControl("txtValidate") as TextBox;
			validateCode=this.FindControl("validateCode") as Meta.Web.Controls.ValidateCode;
			loginValidator=(CustomValidator)this.FindControl("loginValidator");
			loginValidator.ServerValidate+=new ServerValidateEventHandler(ServerValidate);
		}

		#endregion 


		#region 
		private void ServerValidate(object source,ServerValidateEventArgs args)
		{
			// IsValid is assigned inside each condition, so every check both records its result
			// and decides whether to stop; the captcha is checked before the password.
			if(!(args.IsValid=validateCode.IsMatch()))
			{
				loginValidator.ErrorMessage="验证码错误!";
				return;
			}

			if(!(args.IsValid=Users.ValidateUser(txtUser.Text, txtPassword.Text)))
			{
				loginValidator.ErrorMessage="会员名或密码错误!";
				return;
			}
			
			MContext context=MContext.Current;
			// context.User and UserName are filled before the state and group checks, so they stay
			// set even when a later check rejects the login.
			context.User=Users.GetUser(txtUser.Text);
			context.UserName=txtUser.Text;
			if(context.User.State!=UserState.Normal)
			{
				args.IsValid=false;
				loginValidator.ErrorMessage="会员未通过审核，请与管理员联系!";
				return;
			}
			//首先，取得组名
			EnumItem userGroup=Meta.Web.Common.Enumerations.GetEnumItem(context.User.GroupId);
			// A group id with no enum item is rejected in the same way as a group that is not in
			// the admin group list.
			if(userGroup==null||!Validator.InAdminUserGroups(userGroup.Code))
			{
				//不能登录到管理界面
				args.IsValid=false;
				loginValidator.ErrorMessage="登录名错误!";
				return;
			}

			// On success the channel tree is reset and a non-persistent cookie is set, since false
			// means it is not kept across browser sessions. The admin login is then recorded and
			// the browser is redirected to ~/admin/.
			ChannelTree.ResetTree();
			FormsAuthentication.SetAuthCookie(txtUser.Text,false);
			Validator.LoginAdminUser(txtUser.Text);
			string url=ResolveUrl("~/admin/");
			Context.Response.Redirect(url);

		}


		#endregion 

	}
}

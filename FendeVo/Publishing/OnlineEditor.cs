/*
 * Loads the file named by the name query value into an edit control, then either saves it back or
 * leaves without saving. AttachChildControls checks template console Admin access, refuses names
 * that contain a .. path segment and reads the file as gb2312 into the editor. ok_Click saves
 * first, and both buttons then leave the same way: they redirect to the ret query value when it is
 * given, or else close the window.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Portal;

namespace FendeVo.Publishing
{
	/// <summary>
	/// OnlineEditor 在线编辑工具
	/// </summary>
	public class OnlineEditor : BaseTemplateControl
	{
		private IValue txtEdit;
		private Button ok;
		private Button cancel;
		private string name;
		public OnlineEditor()
		{
			FileUrl="skins/OnlineEditor.ascx";
		}
		#region 重载方法
		protected override void AttachChildControls()
		{
			Validator.Check(PermissionAccess.Admin,ConsolePermissions.TemplateConsole);
			txtEdit = FindControl("txtEdit") as IValue;
			ok = FindControl("ok") as Button;
			cancel = FindControl("cancel") as Button;
			name = MContext.Current.QueryString["name"];
			// Backslashes are turned into slashes before splitting, so both a/../b and a\..\b are
			// refused with HTTP 400; a null name skips this check.
			if(name != null && Array.IndexOf(name.Replace('\\','/').Split('/'), "..") >= 0)
				throw new System.Web.HttpException(400, "Invalid file name.");
			ok.Click += new EventHandler(ok_Click);
			cancel.Click += new EventHandler(cancel_Click);
			txtEdit.Value = IncludeControl.GetStringFromFile(name,"gb2312");
		}
		#endregion

		private void cancel_Click(object sender, EventArgs e)
		{
			string url = MContext.Current.QueryString["ret"];
			if(!string.IsNullOrEmpty(url))
			{
				MContext.Current.Redirect(url);
				return;
			}
			Page.Response.Write("<script type='text/javascript'>window.close()</script>");
		}

		private void ok_Click(object sender, EventArgs e)
		{
			IO.SaveFile(name,txtEdit.Value.ToString());
			string url = MContext.Current.QueryString["ret"];
			if(!string.IsNullOrEmpty(url))
			{
				MContext.Current.Redirect(url);
				return;
			}
			Page.Response.Write("<script type='text/javascript'>window.close()</script>");
		}
	}
}

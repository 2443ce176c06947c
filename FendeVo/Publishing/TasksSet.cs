/*
 * Edits the scheduled task settings, whether tasks run and at what interval, after checking Manage
 * access to the system console. AttachChildControls fills the form from the saved
 * TaskConfiguration. ok_Click loads the configuration again, writes the form values into it, saves
 * it and starts the TaskManager, then returns to the task list.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
	/// <summary>
	/// 设置计划任务
	/// </summary>
	public class TasksSet : BaseTemplateControl
	{
		private Button ok;
		private Button cancel;
		private System.Web.UI.WebControls.CheckBox enabled;
		private System.Web.UI.WebControls.TextBox interval;

		public TasksSet()
		{
			FileUrl="skins/tasksset.ascx";
		}
		#region 重载方法
		protected override void AttachChildControls()
		{
			Validator.Check(PermissionAccess.Manage,ConsolePermissions.SystemConsole);
			ok = FindControl("ok") as Button;
			cancel = FindControl("cancel") as Button;
			enabled = FindControl("enabled") as CheckBox;
			interval = FindControl("interval") as TextBox;

			TaskConfiguration config=TaskConfiguration.GetConfig();

			enabled.Checked = config.Enabled;
			interval.Text = config.Interval.ToString();

			ok.Click += new EventHandler(ok_Click);
			cancel.Click += new EventHandler(cancel_Click);

			// Adds the task list as a linked breadcrumb node, followed by this page as an unlinked
			// one.
			SiteMap.AddNode("计划任务",Urls.GetUrl("admintasks"));
			SiteMap.AddNode("设置");
		}
		#endregion

		private void cancel_Click(object sender,EventArgs e)
		{
			Page.Response.Redirect(Urls.GetUrl("admintasks"));
		}

		private void ok_Click(object sender,EventArgs e)
		{
			TaskConfiguration config=TaskConfiguration.GetConfig();

			// 15 is passed to Utils.ToInt as the default for text it cannot convert; no range
			// check is made on the result.
			config.Interval = Utils.ToInt(interval.Text,15);
			config.Enabled = enabled.Checked;
			config.Save();

			TaskManager.Instance().Start();

			Page.Response.Redirect(Urls.GetUrl("admintasks"));
		}
	}
}

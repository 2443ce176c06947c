/*
 * Edits the task runner settings. AttachChildControls checks Create permission on task
 * administration and fills the checkbox and interval box from TaskConfig. ok saves the values,
 * starts the task runtime and returns to the task list, while cancel only returns.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Meta.Controls;
using Meta.Passport;
using Meta.Tasking;


/// <summary>
        /// 任务参数配置
        /// </summary>
namespace Meta.Web.UI
{
    public class TasksSet : BaseTemplateControl
    {
        private Button ok;
        private Button cancel;
        private CheckBox enabled;
        private TextBox interval;

        public TasksSet()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("tasksset.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck((int)Codes.TaskAdmin, (int)Accesstypes.Create);

            ok = this.FindControl("ok") as Button;
            cancel = this.FindControl("cancel") as Button;
            enabled = this.FindControl("enabled") as CheckBox;
            interval = this.FindControl("interval") as TextBox;

            TaskConfig config = TaskConfig.GetConfig();

            enabled.Checked = config.Enabled;
            interval.Text = config.Interval.ToString();

            ok.Click += new EventHandler(ok_Click);
            cancel.Click += new EventHandler(cancel_Click);

            SiteMap.AddNode(GetLang("Tasks"), Urls.GetUrl("admintasks"));
            SiteMap.AddNode(GetLang("Setting"));
        }

        void cancel_Click(object sender, EventArgs e)
        {
            this.Page.Response.Redirect(Urls.GetUrl("admintasks"));
        }

        void ok_Click(object sender, EventArgs e)
        {
            TaskConfig config = TaskConfig.GetConfig();

            // An interval that does not parse as an integer falls back to 15.
            config.Interval = TypeParse.ToInt(this.interval.Text, 15);
            config.Enabled = enabled.Checked;

            ConfigManager.SaveConfig(config);

            // Start runs after SaveConfig on every save, whether or not Enabled is checked.
            TaskRuntime.Instance().Start();

            this.Page.Response.Redirect(Urls.GetUrl("admintasks"));
        }
    }
}

/*
 * Edits one scheduled-task entry in the task configuration through a template skin.
 * AttachChildControls checks for SystemConsole detail rights, binds the skin's controls, loads the
 * task named by the request's "n" value (or a blank task) into them and hooks up the buttons.
 * ok_Click reloads the configuration and copies the form back into the matching task or a new one.
 * It also clamps the time of day, saves and returns to the task list. cancel_Click returns to the
 * list without saving.
 */
using System;
using System.Web.UI.WebControls;

using FendeVo.Controls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    public class TaskEditor : BaseTemplateControl
    {
        private Button ok;
        private Button cancel;

        private CheckBox enabled;
        private TextBox interval;
        private DropDownList taskstyle;
        private TextBox name;
        private TextBox tasktype;
        private TaskThreadTypeList threadType;
        private CheckBox timing;
        private TextBox hour;
        private TextBox minute;
        private TextBox txtparams;

        private string nodename;

        public TaskEditor()
        {
            // Path of the skin whose controls AttachChildControls looks up by ID; each lookup
            // yields null when the skin lacks that ID or the control has another type.
            FileUrl = "skins/taskeditor.ascx";
        }

        protected override void AttachChildControls()
        {
            {
                Validator.Check(PermissionAccess.Detail, ConsolePermissions.SystemConsole);

                ok = this.FindControl("ok") as Button;
                cancel = this.FindControl("cancel") as Button;

                enabled = this.FindControl("enabled") as CheckBox;
                interval = this.FindControl("interval") as TextBox;
                taskstyle = this.FindControl("taskstyle") as DropDownList;
                name = this.FindControl("name") as TextBox;
                tasktype = this.FindControl("tasktype") as TextBox;
                threadType = this.FindControl("threadType") as TaskThreadTypeList;
                timing = this.FindControl("timing") as CheckBox;
                minute = this.FindControl("minute") as TextBox;
                hour = this.FindControl("hour") as TextBox;
                txtparams = this.FindControl("txtparams") as TextBox;

                // The task name is kept in a field because ok_Click uses it again to find the
                // entry to update.
                nodename = this.Page.Request["n"];

                TaskNode tn = null;

                if (string.IsNullOrEmpty(nodename))
                {
                    tn = new TaskNode();
                }
                else
                {
                    // An unknown name yields a new task that already carries that name, so the
                    // form opens with the name filled in.
                    tn = TaskConfiguration.GetConfig()[nodename];
                    if (tn == null)
                    {
                        tn = new TaskNode();
                        tn.Name = nodename;
                    }
                }

                enabled.Checked = tn.Enabled;
                name.Text = tn.Name;

                threadType.ThreadType = tn.ThreadType;

                tasktype.Text = tn.TaskType;

                // Choosing a style copies its value into the task type box in the browser; on save
                // only the text box is read back, so a typed value also works.
                taskstyle.Attributes.Add("onchange", "document.getElementById('" + tasktype.ClientID + "').value=this.value");

                interval.Text = tn.Interval.ToString();
                timing.Checked = tn.Timing;
                hour.Text = tn.Hour.ToString();
                minute.Text = tn.Minute.ToString();
                txtparams.Text = tn.Comments;

                ok.Click += new EventHandler(ok_Click);
                cancel.Click += new EventHandler(cancel_Click);

                Meta.Web.Common.SiteMap.AddNode("计划任务", Urls.GetUrl("admintasks"));
                Meta.Web.Common.SiteMap.AddNode("制定任务");
           }
        }

        void cancel_Click(object sender, EventArgs e)
        {
            {
                Page.Response.Redirect(Urls.GetUrl("admintasks"));
            }
        }

        void ok_Click(object sender, EventArgs e)
        {
            {
                TaskConfiguration tc = TaskConfiguration.GetConfig();

                bool isAdd = false;

                TaskNode tn = null;

                // Repeats the load-time lookup against a fresh configuration; isAdd marks a task
                // that has to be appended before saving.
                if (string.IsNullOrEmpty(nodename))
                {
                    tn = new TaskNode();
                    isAdd = true;
                }
                else
                {
                    tn = tc[nodename];
                    if (tn == null)
                    {
                        tn = new TaskNode();
                        isAdd = true;
                    }
                }

                // 760 is passed to Utils.ToInt as the default for the interval text.
                tn.Interval = Utils.ToInt(interval.Text, 760);
                tn.Enabled = enabled.Checked;
                // The name box replaces the task's name, while nodename still identifies which
                // entry is edited, so an existing task can be renamed in place.
                tn.Name = name.Text;
                tn.Comments = txtparams.Text;

                int hi = Utils.ToInt(hour.Text, 0);
                int mi = Utils.ToInt(minute.Text, 0);

                // Out-of-range values reset to 0 instead of wrapping: hour 24 becomes 0 and minute
                // 75 becomes 0, while 23:59 is kept.
                if (hi < 0 || hi > 23)
                {
                    hi = 0;
                }

                if (mi < 0 || mi > 59)
                {
                    mi = 0;
                }

                tn.Hour = hi;
                tn.Minute = mi;
                tn.Timing = timing.Checked;

                tn.TaskType = tasktype.Text;
                tn.ThreadType = threadType.ThreadType;

                // Only a new task is appended; an existing one was taken from tc and edited before
                // Save writes the configuration.
                if (isAdd)
                {
                    tc.Items.Add(tn);
                }

                tc.Save();


                // After saving, the browser returns to the task list page, the same target that
                // cancel uses.
                Page.Response.Redirect(Urls.GetUrl("admintasks"));
           }
        }
    }
}

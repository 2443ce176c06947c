/*
 * An edit form for one scheduled task in the task configuration. AttachChildControls checks edit
 * permission, finds the form controls, loads the task named by the url-decoded "n" request value,
 * and fills in the form. ok_Click looks up the same name again, copies the form into that node,
 * adds the node if it is new, saves the whole TaskConfig and returns to the task list. nodename
 * links the two steps, so AttachChildControls must run before either click handler.
 */
using System;
using Meta.Tasking;
using Meta.Common;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;

namespace Meta.Web.UI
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

        /// <summary>
        /// Taken from the request, not from the form. The node is looked up by this value even if
        /// the Name box has been changed.
        /// </summary>
        private string nodename;

        public TaskEditor()
        {
            FileUrl = UIUtils.ResolveControlUrl("taskeditor.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(PermissionKey.resource_task, PermissionValue.Edit);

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
            nodename = Page.Server.UrlDecode(Page.Request["n"]);
            TaskNode node = null;

            // With no name, a blank node is shown. With a name that does not match, a blank node
            // carrying that name is shown, so saving creates it.
            if (string.IsNullOrEmpty(nodename))
            {
                node = new TaskNode();
            }
            else
            {
                node = TaskConfig.GetConfig() [nodename];

                if (node == null)
                {
                    node = new TaskNode();
                    node.Name = nodename;
                }
            }

            enabled.Checked = node.Enabled;
            name.Text = node.Name;
            threadType.ThreadType = node.ThreadType;
            tasktype.Text = node.TaskType;
            // Choosing a task style copies its value into the task type text box in the browser.
            // Only tasktype is saved.
            taskstyle.Attributes.Add("onchange", "document.getElementById('" + this.tasktype.ClientID + "').value=this.value");
            interval.Text = node.Interval.ToString();
            timing.Checked = node.Timing;
            hour.Text = node.Hour.ToString();
            minute.Text = node.Minute.ToString();
            txtparams.Text = node.Comments;
            ok.Click += new EventHandler(ok_Click);
            cancel.Click += new EventHandler(cancel_Click);

            SiteMap.AddNode(GetLang("Tasks"), Urls.GetUrl("admintasks"));
            SiteMap.AddNode(GetLang("Setting"));
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            Page.Response.Redirect(Urls.GetUrl("admintasks"));
        }

        private void ok_Click(object sender, EventArgs e)
        {
            TaskConfig con = TaskConfig.GetConfig();
            bool isnew = false;
            TaskNode node = null;

            // isnew is true when no name was given or when no node matches it. Only then is the
            // node added to con.Items. Otherwise the existing node is updated in place.
            if (string.IsNullOrEmpty(nodename))
            {
                node = new TaskNode();
                isnew = true;
            }
            else
            {
                node = con[nodename];

                if (node == null)
                {
                    node = new TaskNode();
                    isnew = true;
                }
            }

            // 760 is passed to TypeParse.ToInt as the fallback for an interval that is not a
            // number. Hour and minute fall back to 0.
            node.Interval = TypeParse.ToInt(interval.Text, 760);
            node.Enabled = enabled.Checked;
            node.Name = name.Text;
            node.Comments = txtparams.Text;
            int houri = TypeParse.ToInt(hour.Text, 0);
            int minutei = TypeParse.ToInt(minute.Text, 0);

            // Out-of-range values are reset to 0, not clamped. Hour 25 becomes 0, not 23, and
            // minute 60 becomes 0.
            if (houri < 0 || houri > 23)
            {
                houri = 0;
            }

            if (minutei < 0 || minutei > 59)
            {
                minutei = 0;
            }

            node.Hour = houri;
            node.Minute = minutei;
            node.Timing = timing.Checked;
            node.TaskType = tasktype.Text;
            node.ThreadType = threadType.ThreadType;
            if (isnew)
            {
                con.Items.Add(node);
            }

            // The whole TaskConfig is written. The form is then left by redirecting to the task
            // list.
            ConfigManager.SaveConfig(con);
            Page.Response.Redirect(Urls.GetUrl("admintasks"));
        }
    }
}

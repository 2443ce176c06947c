/*
 * Lets an administrator see each configured task, start or stop the task runtime, and run one task
 * at once. The grid is bound from TaskConfig, and each row is then patched in RowDataBound with
 * live data from TaskRuntime. Two client scripts use ASP.NET callbacks. One polls the runtime
 * status every second. The other runs a single task and writes its finish time into that task's
 * row.
 */
using System;
using System.Data;
using System.Web.UI;
 using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Data;
 using Meta.Passport;
using Meta.Contents;
using Meta.Tasking;
using Meta.Diagnostics;

namespace Meta.Web.UI {
	public class AdminTasks : Meta.Controls.BaseTemplateControl, ICallbackEventHandler {
        private GridView gridView;
        private Button start;
        private Button stop;
        private Label status;
        /// <summary>
        /// Holds the callback reply between RaiseCallbackEvent and GetCallbackResult, which ASP.NET
        /// calls in that order.
        /// </summary>
        private string last = "";

        public AdminTasks() {
            FileUrl = UIUtils.ResolveControlUrl("admintasks.ascx");
        }
        protected override void AttachChildControls() {
            // The value 2 equals PermissionAccess.Modify, checked against permission 9002.
            Permissions.AccessCheck(9002, 2);
            gridView = this.FindControl("gridView") as GridView;
            start = this.FindControl("start") as Button;
            stop = this.FindControl("stop") as Button;
            status = this.FindControl("status") as Label;
            start.Click += new EventHandler(start_Click);
            stop.Click += new EventHandler(stop_Click);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            status.Text = TaskRuntime.Instance().ToString();
            GridDataBind();
            Meta.Contents.Personals.Set(GetLang("tasks"), Page.Request.Url.PathAndQuery);
            SiteMap.AddNode(GetLang("tasks"));
        }

        void stop_Click(object sender, EventArgs e) {
            // Only the status label is refreshed. The grid keeps the values bound in
            // AttachChildControls.
            TaskRuntime.Instance().Stop();
            status.Text = TaskRuntime.Instance().ToString();
        }
        void start_Click(object sender, EventArgs e) {
            TaskRuntime.Instance().Start();
            status.Text = TaskRuntime.Instance().ToString();
        }
        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            string startupScriptKey = this.GetType().FullName;
            // Both blocks are registered together under this check, so each is added once per
            // page.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(startupScriptKey)) {
                // The callback reference passes the script variable flag as its argument, so each
                // script function must keep a local named flag. Replies go to grid_response or to
                // status_response.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), startupScriptKey, script.Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "grid_response", null)));
                // [shows] becomes the status label's client id, so each polling reply is written
                // into that label.
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ooo", script2.Replace("[shows]", status.ClientID).Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "status_response", null)));

            }
        }
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                string cellText = e.Row.Cells[1].Text;
                // Any thread type other than "Single" is shown as multi.
                e.Row.Cells[1].Text = cellText == "Single" ? GetLang("taskthreadtype.single") : GetLang("taskthreadtype.multi");
                // Cell 3 still holds the task name at this point, so the running task is looked up
                // before that cell is overwritten.
                Task task = TaskRuntime.Instance().CurrentTasks[e.Row.Cells[3].Text] as Task;
                TaskNode node = e.Row.DataItem as TaskNode;

                cellText = e.Row.Cells[2].Text;
                // When Timing is set, Hour 3 and Minute 30 show as the timing word, ": ", 3, the
                // hour word, 30 and the minute word. Otherwise the bound interval text stays.
                e.Row.Cells[2].Text = cellText = node.Timing ? GetLang("timing") + ": " + node.Hour + GetLang("Hour") + node.Minute + GetLang("Minute") : cellText;
                cellText = e.Row.Cells[3].Text;
                // A task that is not in the runtime shows an empty last-finish cell.
                e.Row.Cells[3].Text = task != null ? task.LastEnd.ToString() : "";
                cellText = e.Row.Cells[4].Text;
                // A running task shows its last start time as 12-hour hh:mm:ss. An idle task shows
                // its Enabled state. With no runtime task, the bound Enabled text, compared with
                // "true" ignoring case, decides.
                e.Row.Cells[4].Text = task != null ? (task.IsRunning ? task.LastStarted.ToString("hh:mm:ss") : task.Enabled ? GetLang("start") : GetLang("stop")) : (cellText.ToLower() == "true") ? GetLang("start") : GetLang("stop");
                HyperLink hl = e.Row.Cells[5].Controls[0] as HyperLink;
                // The edit link gets the task name, URL-encoded, as query key n.
                hl.NavigateUrl += "?n=" + Page.Server.UrlEncode(node.Name);

                hl = e.Row.Cells[6].Controls[0] as HyperLink;
                // Cell 0 holds the task name. The link sends the name, command 1 and the
                // last-finish cell's client id, which the reply uses to update that cell.
                hl.NavigateUrl = "javascript:grid_callback('" + e.Row.Cells[0].Text + "','1','" + e.Row.Cells[3].ClientID + "')";


            }
        }


        protected void GridDataBind() {
            InitGridView();
            gridView.DataSource = TaskConfig.GetConfig().Items;
            gridView.DataBind();
        }
        protected void InitGridView() {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "name" };

            BoundField field = new BoundField();
            field.HtmlEncode = false;
            field.DataField = "name";

            field.HeaderText = GetLang("name");
            gridView.Columns.Add(field);
            field = new BoundField();
            field.HeaderText = GetLang("thread");
            field.DataField = "ThreadType";
            field.ItemStyle.Width = 60;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);
            field = new BoundField();
            field.HeaderText = GetLang("interval");
            field.DataField = "Interval";
            field.ItemStyle.Width = 200;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);
            field = new BoundField();
            field.HeaderText = GetLang("lasttime");
            // Bound to name only as a lookup key. RowDataBound replaces this cell with the last
            // finish time.
            field.DataField = "name";
            field.ItemStyle.Width = 160;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);
            field = new BoundField();
            field.HeaderText = GetLang("status");
            field.DataField = "Enabled";
            field.ItemStyle.Width = 100;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);
            HyperLinkField hfield = new HyperLinkField();
            hfield.NavigateUrl = Urls.GetUrl("taskeditor");
            hfield.Text = GetLang("alter");
            hfield.ItemStyle.Width = 30;
            hfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hfield);

            hfield = new HyperLinkField();
            hfield.Text = GetLang("execution");
            hfield.ItemStyle.Width = 30;
            hfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hfield);

        }
        public string GetCallbackResult() {
            return last;
        }

        public void RaiseCallbackEvent(string eventArgument) {
            // "#####" comes from the polling script and returns only the runtime status.
            if (eventArgument == "#####") {
                last = TaskRuntime.Instance().ToString();
                return;
            }
            // The argument has the form name:command:cellId, as grid_callback builds it.
            string[] args = eventArgument.Split(':');
            var node = TaskConfig.GetConfig()[args[0]];
            Log.WriteInfo(DateTime.Now + GetLang("user") + (node != null ? node.Name : args[0]));
            try {
                if (node != null) {
                    var task = node.TaskInstance();
                    if (task != null) {
                        // The task runs inside the callback request and is given the runtime's
                        // current Task for that name, which is null if none exists.
                        Task rt = TaskRuntime.Instance().CurrentTasks[args[0]] as Task;
                        task.Execute(rt);
                    }
                }
            }
            catch (Exception ex) {
                // Failures are only logged, and the reply below is still sent.
                Diagnostics.Log.WriteInfo( DateTime.Now + ex.ToString());
            }
            // The reply has the form cellId#time. grid_response splits it on '#' and writes the
            // time into that cell.
            last = (args[2] + "#" + DateTime.Now.ToString());

        }



        /// <summary>
        /// Polls every 1000 ms with the flag "#####". Each reply replaces the status label's text.
        /// </summary>
        private static string script2 = @"
<script type ='text/javascript'> 
function status_response(args,context){  
   document.getElementById('[shows]').innerText = args;  
}  

function status_callback()
{  
    var flag = '#####'; 
    [DoCallback];      
}

window.setInterval('status_callback()',1000);
</script>";


        /// <summary>
        /// grid_response trims the reply and ignores it if empty. Otherwise it writes the time into
        /// the named element and shows an alert.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
function grid_response(args,context){
   var req = args; 
   req = req.replace(/^\s+|\s+$/g,'');           
   if ( req.length==0) {   return; } 
   var arr = req.split('#');
   document.getElementById(arr[0]).innerText = arr[1];  
   alert('任务已启动!');
}  

function grid_callback(name,cmd,dt)
{
    var flag = name+':'+cmd+':'+dt;
    [DoCallback];      
}
</script>";
    }
}

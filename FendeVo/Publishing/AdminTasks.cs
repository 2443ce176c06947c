/*
 * Admin page for scheduled tasks: it checks console view rights, lists every configured task node
 * in a grid, and lets the user start or stop the task manager and run a single task. RowDataBound
 * merges each configured row with the live Task that TaskManager holds under the same name. Two
 * client scripts drive ASP.NET callbacks: one polls the manager status every second with the
 * argument '#####', and the other sends 'name:cmd:elementId' to run a task. RaiseCallbackEvent
 * stores its answer in the last field, and GetCallbackResult then returns it.
 */
using System;
using System.Data;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Diagnostics;
using Meta.Diagnostics;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;
namespace FendeVo.Publishing
{
    /// <summary>
    /// 任务管理页面
    /// </summary>
    public class AdminTasks : BaseTemplateControl, ICallbackEventHandler
    {
        private GridView gridView;

        private Button start, stop ;

        private Label status;

        private HyperLink tset,create;

        public AdminTasks()
        {
            FileUrl = "skins/admintasks.ascx";

        }

        /// <summary>
        /// 绑定控件
        /// </summary>
        protected override void AttachChildControls()
        {
            // The permission check comes first, so a user without console view rights reaches no
            // control setup.
            Validator.Check(PermissionAccess.View, ConsolePermissions.SystemConsole);
            gridView = FindControl("gridView") as GridView;
            start = FindControl("start") as Button;
            stop = FindControl("stop") as Button;
            status = FindControl("status") as Label;
            tset = FindControl("tset") as HyperLink;
            create = FindControl("create") as HyperLink;
            tset.NavigateUrl = Meta.Web.Configuration.Urls.GetUrl("tasksset");
            create.NavigateUrl = Meta.Web.Configuration.Urls.GetUrl("taskeditor");

            start.Click += new EventHandler(start_Click);
            stop.Click += new EventHandler(stop_Click);

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);            

            status.Text = TaskManager.Instance().ToString();

            // The grid is rebuilt and bound on every request, postbacks included, after the row
            // handler is attached so that each row passes through it.
            GridDataBind();

            SiteMap.AddNode("计划任务");
        }

        private void stop_Click(object sender, EventArgs e)
        {   
            TaskManager.Instance().Stop();

            status.Text = TaskManager.Instance().ToString();
        }

        private void start_Click(object sender, EventArgs e)
        {         
            TaskManager.Instance().Start();
            status.Text = TaskManager.Instance().ToString();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Because the key is the type's full name, both scripts are registered once per page
            // even when several instances of this control are on it; the second block is only
            // added inside the same guard.
            string key = this.GetType().FullName;
            if (!Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key, script.Replace("[DoCallback]",
                    Page.ClientScript.GetCallbackEventReference(this, "flag", "grid_response", null)));

                // [shows] becomes the status label's client id, so status_response writes each
                // polled status into that label.
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ooo", script2.Replace("[shows]",
                   status.ClientID).Replace("[DoCallback]",
                    Page.ClientScript.GetCallbackEventReference(this, "flag", "status_response", null)));
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {          
            // Cell indexes follow InitGridView: 0 name, 1 ThreadType, 2 Interval, 3 name again, 4
            // Enabled, 5 edit link, 6 run link.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                string cell2 = e.Row.Cells[1].Text;
                e.Row.Cells[1].Text = (cell2 == "Single" ? "共享" : "独立");
                
                // Cell 3 holds the task name, so it must be read here before it is overwritten
                // with the last end time; task is null when the manager holds no task of that
                // name.
                Task task = TaskManager.Instance().CurrentTasks[e.Row.Cells[3].Text] as Task ;

                TaskNode node = TaskConfiguration.GetConfig()[e.Row.Cells[0].Text] as TaskNode;

                cell2 = e.Row.Cells[2].Text;
                e.Row.Cells[2].Text = (!node.Timing? cell2: "定时 : "+node.Hour +"时"+node.Minute +"分" );


                cell2 = e.Row.Cells[3].Text;
                e.Row.Cells[3].Text = (task != null ? task.LastEnd.ToString() : "");

                cell2 = e.Row.Cells[4].Text;
                // A running live task shows when it last started, and an idle one shows its
                // Enabled flag. Without a live task, the bound Enabled text is compared with true,
                // ignoring case.
                e.Row.Cells[4].Text = (task != null ? (task.IsRunning ? task.LastStarted.ToString("hh:mm:ss") : (task.Enabled ? "开启" : "关闭")) : (cell2.ToLower() == "true" ? "开启" : "关闭"));

                HyperLink cell7 = e.Row.Cells[6].Controls[0] as HyperLink;
                // The run link sends the task name, command 1 and the client id of cell 3, so the
                // reply can write the run time into that cell.
                cell7.NavigateUrl = "javascript:grid_callback('" + e.Row.Cells[0].Text + "','1','" + e.Row.Cells[3].ClientID + "')";
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            
            gridView.DataSource = TaskConfiguration.GetConfig().Items;
            gridView.DataBind();
        }

        /// <summary>
        /// 设置要显示在GridView里的列
        /// </summary>
        protected void InitGridView()
        {
            // Columns are cleared because this runs on every bind; otherwise each request would
            // append another full set.
            gridView.AutoGenerateColumns = false;

            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "name" };

            BoundField fld = new BoundField();
            fld.HtmlEncode = false;
            fld.DataField = "name";

            fld.HeaderText = MContext.GetString("cpt_name");
            gridView.Columns.Add(fld);



            fld = new BoundField();             
            fld.HeaderText = "线程";
            fld.DataField = "ThreadType";
            fld.ItemStyle.Width = 60;
            fld.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld);

            fld = new BoundField();
            fld.HeaderText = "执行周期";
            fld.DataField ="Interval";
            fld.ItemStyle.Width = 200;
            fld.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld);

            fld = new BoundField();
            fld.HeaderText = "上次执行";
            // This column is bound to name so that RowDataBound can use the cell as the task key
            // before replacing its text.
            fld.DataField = "name";          
            fld.ItemStyle.Width = 160;
            fld.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld);

            fld = new BoundField();
            fld.HeaderText = "状态";
            fld.DataField = "Enabled";     
            fld.ItemStyle.Width = 100;
            fld.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld); 

            HyperLinkField fld2 = new HyperLinkField();
            fld2.DataNavigateUrlFields = new string[] { "name" };
            fld2.DataNavigateUrlFormatString = Meta.Web.Configuration.Urls.GetUrl("taskeditor") + "?n={0}";
            fld2.Text = MContext.GetString("cmd_edit");
            fld2.ItemStyle.Width = 30;
            fld2.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld2);

            fld2 = new HyperLinkField();
            fld2.Text = "执行";
            fld2.ItemStyle.Width = 30;
            fld2.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(fld2);
        }

        /// <summary>
        /// RaiseCallbackEvent sets this value and GetCallbackResult returns it; ASP.NET calls them
        /// in that order for one callback.
        /// </summary>
        private string last = "";

        public string GetCallbackResult()
        {
            return last;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // '#####' is the one-second status poll; it only reads the manager status.
            if (eventArgument == "#####")
            {
                last = TaskManager.Instance().ToString();
                return;
            }

            // The argument is 'name:cmd:elementId'; for example 'Sync:1:cellA' runs the node named
            // Sync and replies 'cellA#' followed by the current time.
            string[] mm = eventArgument.Split(':');

            TaskNode taskNode = TaskConfiguration.GetConfig()[mm[0]];

            Log.WriteInfo(DateTime.Now+"手动执行了"+taskNode.Name);

            try
            {
                if (taskNode != null)
                {
                    // The task runs synchronously with the manager's current Task for that name,
                    // which may be null; an exception is logged and the reply is still set.
                    ITask task = taskNode.TaskInstance();

                    if (task != null)
                    {
                        Task obj = TaskManager.Instance().CurrentTasks[mm[0]] as Task;
                        task.Execute(obj);
                    }

                }
            }
            catch (Exception e)
            {
                Log.WriteInfo(DateTime.Now+e.ToString());
            }

            last = mm[2] + "#" + DateTime.Now.ToString();
        }

        #region javascript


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
        /// grid_response trims the reply, ignores an empty one, and splits on '#' into the target
        /// element id and the time text.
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



        #endregion

    }
}

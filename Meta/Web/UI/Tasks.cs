/*
 * Admin view of background tasks. After a permission check it lists the tasks currently held by
 * the async task runtime in a grid, showing each one's name, start time and running state, and
 * lets the user stop a running task. The grid columns are rebuilt on every bind, and the row
 * handler fills cells by position, so the column order in InitGridView must stay in step with
 * gridView_RowDataBound. Each stop command looks the task up again by its id key and rebinds
 * afterwards.
 */
#region
using System;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Tasking;
#endregion

namespace Meta.Web.UI
{
    /// <summary>
    /// 任务管理
    /// </summary>
    public class Tasks : BaseTemplateControl
    {
        private GridView gridView;
        private Label info;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Tasks()
        {
            // The markup, including the gridView and info controls found below, comes from the
            // tasks.ascx template.
            FileUrl = UIUtils.ResolveControlUrl("tasks.ascx");
        }

        /// <summary>
        /// 初始化子控件
        /// </summary>
        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9002, PresetPrivileges.View);
            gridView = FindControl("gridView") as GridView;
            info = FindControl("info") as Label;
            info.Text = "当前共有" + AsyncTaskRuntime.Instance().CurrentTasks.Count + "个任务在执行";
            gridView.RowDataBound += gridView_RowDataBound;
            gridView.RowCommand += gridView_RowCommand;
            GridDataBind();
        }

        private void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // A ButtonField passes the clicked row's index as CommandArgument; the range check
            // skips any index that has no data key.
            int index = int.Parse(e.CommandArgument.ToString());
            if (index < gridView.DataKeys.Count)
            {
                string id = gridView.DataKeys[index].Value.ToString();
                if (e.CommandName == "stop")
                {
                    // The task may have finished since the grid was drawn, so a missing entry is
                    // ignored; the grid is rebound either way.
                    AsyncTask task = AsyncTaskRuntime.Instance().CurrentTasks[id] as AsyncTask;
                    if (task != null)
                    {
                        task.Stop();
                    }
                }
            }
            GridDataBind();
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                AsyncTask task = e.Row.DataItem as AsyncTask;
                // Cell 2 is the status column, which has no DataField and is filled only here.
                e.Row.Cells[2].Text = task.IsAlive ? "运行" : "停止";

                // Cell 3 holds the stop link; it is disabled for stopped tasks and asks for
                // confirmation on running ones.
                LinkButton delLink = e.Row.Cells[3].Controls[0] as LinkButton;
                if (delLink != null)
                {
                    if (!task.IsAlive)
                    {
                        delLink.Enabled = false;
                    }
                    else
                    {
                        delLink.Attributes.Add("onclick",
                            "return confirm('" + GetLang("are you sure you want to delete") + "?');");
                    }
                }
            }
        }

        protected void GridDataBind()
        {
            InitGridView();
            // A copy: jobs end and start while the grid binds
            gridView.DataSource = new System.Collections.ArrayList(AsyncTaskRuntime.Instance().CurrentTasks.Values);
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Clearing first keeps repeated binds from stacking duplicate columns; DataKeyNames
            // "id" supplies the key read in gridView_RowCommand.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new[] { "id" };
            BoundField field = new BoundField();
            field.DataField = "name";
            field.HeaderText = GetLang("name");
            gridView.Columns.Add(field);

            field = new BoundField();
            field.DataField = "StartedTime";
            field.HeaderText = GetLang("Start");
            field.ItemStyle.Width = 160;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            field = new BoundField();
            field.ItemStyle.Width = 60;
            field.HeaderText = GetLang("status");
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            ButtonField buttonField = new ButtonField();
            buttonField.ButtonType = ButtonType.Link;
            buttonField.CommandName = "stop";
            buttonField.Text = GetLang("stop");
            buttonField.ItemStyle.Width = 60;
            gridView.Columns.Add(buttonField);
        }
    }
}

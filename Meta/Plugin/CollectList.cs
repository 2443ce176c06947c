/*
 * Shows the collect configurations in a paged grid and runs actions on them. AttachChildControls
 * checks the entity configuration and permission, fills the four control fields from the template,
 * wires the upload and grid events, and binds the first page. GridDataBind rebuilds the columns
 * through InitGridView and then loads one page from CollectAccess. A row command copies, deletes,
 * queues, tests or downloads one configuration and then rebinds. RowDataBound adds client-side
 * behaviour to cells by their fixed positions. The event handlers use the control fields, so they
 * depend on AttachChildControls having run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Meta.Web.UI;
using Meta.Passport;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Web;
using Meta.Contents;
using Meta.Data;
using Meta.Tasking;




namespace Meta.Plugin
{
    /// <summary>
    /// CollectList 的摘要说明
    /// </summary>
    public class CollectList : BaseTemplateControl
    {
        /// <summary>
        /// These four controls are null until AttachChildControls looks them up in the template.
        /// </summary>
        private GridView gridView;
        private Pagination topage;
        private FileUpload fileUpload;
        private Button upload;
        public CollectList()
        {
            // The template at this url supplies the controls that AttachChildControls later finds
            // by id.
            FileUrl = UIUtils.ResolveControlUrl("plugin/collects.ascx");
        }
        /// <summary>
        /// If the entity configuration is missing, the user is redirected. The permission check
        /// runs before any controls are touched.
        /// </summary>
        protected override void AttachChildControls()
        {
            Entity entity = EntityConfig.GetConfig().FindNode(CollectAccess.EntityCode);
            if (entity == null)
                PageHelper.RedirectErrorPage(base.GetLang("did not find configuration types"));

            Permissions.AccessCheck(PluginHelper.PermissionID, CollectItem.OperateId);

            upload = this.FindControl("upload") as Button;
            fileUpload = this.FindControl("uploadfile") as FileUpload;
            gridView = this.FindControl("gridView") as GridView;
            topage = this.FindControl("topage") as Pagination;
            // FindControl results are used without checks, so the template must contain upload,
            // uploadfile, gridView and topage.
            topage.PageSize = SiteConfig.GetConfig().PageSize;

            // The handlers are attached on each call, before the grid is bound, so that postback
            // events reach them.
            upload.Click += new EventHandler(upload_Click);

            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);

            // Binding comes after the page size is set, because GridDataBind reads both
            // topage.PageIndex and topage.PageSize.
            GridDataBind();

            SiteMap.AddNode(base.GetLang("Collect", "manage"));
            // Personals stores the same localized label together with the current request path.
            Personals.Set(base.GetLang("Collect", "manage"),Page.Request.Path);

        }

        private void upload_Click(object sender, EventArgs e)
        {
            if (fileUpload.HasFile)
            {
                Stream stream = fileUpload.FileContent;
                // An uploaded XML export is inserted as a new configuration.
                CollectItem coll = CollectAccess.GetCollect(stream);
                // After the insert, the grid is rebound so the new configuration shows on the
                // current page.
                CollectAccess.Access(coll, ActionType.Insert);

                GridDataBind();
            }
            else
                DivDialog.ShowDialog(base.GetLang("Please select a", "file"));
        }
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // CommandArgument is the row index within the current page, and it is mapped to the
            // record id through DataKeys.
            int index = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[index].Value.ToString());
            // The record is loaded before the command name is checked, so every command reads it
            // first, including delete.
            CollectItem coll = CollectAccess.GetCollect(id);
            if (e.CommandName == "_copy")
            {
                // The copy leaves out Id, so a new record gets inserted with the
                // name suffixed "_copy".
                CollectItem c = new CollectItem();
                c.ChannelIds = coll.ChannelIds;
                c.Clear = coll.Clear;
                c.Comment = coll.Comment;
                c.ContentType = coll.ContentType;
                c.Fields = coll.Fields;
                c.Listing = coll.Listing;
                c.ContentPatterns = coll.ContentPatterns;
                c.Pattern = coll.Pattern;
                c.Source = coll.Source;
                c.ReplaceType = coll.ReplaceType;
                c.Name = coll.Name + "_copy";

                // Fields that are not copied above keep the defaults of a new CollectItem.
                CollectAccess.Access(c, ActionType.Insert);
            }
            else if (e.CommandName == "_del")
            {
                CollectAccess.Access(coll, ActionType.Delete);
            }
            else if (e.CommandName == "_exe")
            {
                // Execution does not run on this request. A one-item list is wrapped in a
                // CollectAsyncTask and registered with the shared AsyncTaskRuntime under the
                // localized name "Collect".
                List<object> collects=new List<object>();
                collects.Add(coll);
                CollectAsyncTask task = new CollectAsyncTask(collects);
                AsyncTaskRuntime.Instance().RegistTask(task, base.GetLang("Collect"));

            }
            else if (e.CommandName == "_test")
            {
                ICollecter ct = null;
                // A negative ContentType selects MfCollecter; zero or above selects Collecter.
                if( coll.ContentType < 0)
                    ct = new MfCollecter(coll);
                else
                    ct = new Collecter(coll);
                 // The test result is sent back to the browser as a text file download.
                 PageHelper.Export(coll.Name + ".txt", ct.Test());
            }
            else if (e.CommandName == "_down")
            {
                // The configuration is written to a stream in the same form that upload_Click
                // reads back, and it is sent as "<name>.xml".
                MemoryStream memstream = CollectAccess.Export(coll);
                PageHelper.Download(memstream,1024, coll.Name + ".xml");
            }
            // This rebind runs after every command, so copies and deletions show at once.
            GridDataBind();

        }
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows have the button cells, so header and footer rows are skipped before
            // the cells are indexed.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cell indexes follow the column order in InitGridView: 6 is delete, 7 is test and
                // 9 is download. Reordering the columns breaks these lookups.
                LinkButton lb = e.Row.Cells[6].Controls[0] as LinkButton;
                // When the user cancels the confirm box, it returns false and no delete postback
                // is sent.
                lb.Attributes.Add("onclick", @"return confirm('确定要删除采集配置? ');");

                lb = e.Row.Cells[7].Controls[0] as LinkButton;
                // Test and download return files, not a new page, so the wait indicator is
                // switched off.
                lb.OnClientClick = "if(typeof(setwait) == 'function') setwait(false);";

                lb = e.Row.Cells[9].Controls[0] as LinkButton;
                lb.OnClientClick = "if(typeof(setwait) == 'function') setwait(false);";
            }
        }
        protected void GridDataBind()
        {
            // Columns are rebuilt on every bind, so rebinding never adds duplicate columns.
            InitGridView();
            // TotalData is set from the full count and not from the page, so the pager can offer
            // every page.
            ObjectSet os = CollectAccess.GetCollects(topage.PageIndex, topage.PageSize);
            topage.TotalData = os.TotalCount;
            gridView.DataSource = os.List;
            gridView.DataBind();
        }

        /// <summary>
        /// Column order sets the cell indexes: ID 0, Name 1, Source 2, Description 3, Setting 4,
        /// Copy 5, Delete 6, Test 7, Execution 8, Download 9. RowDataBound depends on this order.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // The "id" data key is what gridView_RowCommand reads through DataKeys to find the
            // record for a row.
            gridView.DataKeyNames = new string[] { "id" };

            BoundField bf = new BoundField();
            bf.HeaderText = "ID";
            bf.DataField = "id";
            bf.ItemStyle.Width = 50;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = base.GetLang("Name");
            bf.DataField = "Name";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = base.GetLang("Source");
            bf.DataField = "Source";
            bf.ItemStyle.Width = 60;
            gridView.Columns.Add(bf);

           
            bf = new BoundField();
            bf.HeaderText = base.GetLang("Description");
            bf.DataField = "Comment";
            gridView.Columns.Add(bf);

            //参数设置按钮
            HyperLinkField hf = new HyperLinkField();
            hf.DataNavigateUrlFields = new string[] { "id" };
            // {0} is filled with the row's id, so the row with id 7 links to the editor url
            // followed by "&id=7".
            hf.DataNavigateUrlFormatString = Urls.FormatUrl("editor", CollectAccess.EntityCode) + "&id={0}";
            hf.Text = base.GetLang("Setting");
            hf.ItemStyle.Width = 30;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hf);

            //复制按钮
            ButtonField zbtn = new ButtonField();
            zbtn.ButtonType = ButtonType.Link;
            // Each ButtonField's CommandName must match one of the names tested in
            // gridView_RowCommand. Otherwise the click only rebinds the grid.
            zbtn.CommandName = "_copy";
            zbtn.Text = base.GetLang("Copy");
            zbtn.ItemStyle.Width = 30;
            zbtn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(zbtn);


            //删除按钮
            zbtn = new ButtonField();
            zbtn.ButtonType = ButtonType.Link;
            zbtn.CommandName = "_del";
            zbtn.Text = base.GetLang("Delete");
            zbtn.ItemStyle.Width = 30;
            zbtn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(zbtn);
            //测试按钮

            zbtn = new ButtonField();
            zbtn.ButtonType = ButtonType.Link;
            zbtn.CommandName = "_test";
            zbtn.Text = base.GetLang("Test");
            zbtn.ItemStyle.Width = 30;
            zbtn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(zbtn);

            //执行按钮
            zbtn = new ButtonField();
            zbtn.ButtonType = ButtonType.Link;
            // Execution has no client script in RowDataBound, so the wait indicator is left as it
            // is.
            zbtn.CommandName = "_exe";
            zbtn.Text = base.GetLang("Execution");
            zbtn.ItemStyle.Width = 30;
            zbtn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(zbtn);

            //导出按钮
            zbtn = new ButtonField();
            zbtn.ButtonType = ButtonType.Link;
            zbtn.CommandName = "_down";
            // This header text is a fixed literal and does not go through GetLang like the other
            // buttons.
            zbtn.Text = "下载";
            zbtn.ItemStyle.Width = 30;
            zbtn.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(zbtn);

        }
        
    }
}

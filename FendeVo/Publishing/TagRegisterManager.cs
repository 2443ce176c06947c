/*
 * Admin page control that lists the registrations returned by TagTool.GetTagAssemblys in a grid.
 * It adds a new registration from three text boxes and removes one by its tag prefix.
 * AttachChildControls checks the console permission, finds the controls, wires the events and
 * binds the grid on every request. The create and delete handlers change the registrations through
 * TagConfig and then bind again so the grid shows the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI.WebControls;
using Meta.Portal.Tags;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    public class TagRegisterManager : BaseTemplateControl
    {
        private TextBox module;
        private TextBox nspace;
        private TextBox tag;
        private Button btCreate;

        private GridView gridView;

        public TagRegisterManager()
        {
            this.FileUrl="skins/TagReg.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.SystemConsole);

            module = this.FindControl("txtmodule") as TextBox;
            btCreate = this.FindControl("btCreate") as Button;
            nspace = this.FindControl("nspace") as TextBox;
            tag = this.FindControl("tag") as TextBox;
            btCreate.Click += new EventHandler(btCreate_Click);

            gridView = this.FindControl("gridView") as GridView;
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            GridDataBind();

            SiteMap.AddNode(MContext.GetString("title_" + PageHeader.CurrentPageTitle));    
        }

        void btCreate_Click(object sender, EventArgs e)
        {
            string module_name = module.Text;
            string namespaces = nspace.Text;
            string prefix = tag.Text;

            // A prefix that is already registered is rejected before the module name is examined.
            if (TagTool.TagExist(prefix))
            {
                Messages.RedirectErrorPage("已存在'" + prefix + "'的注册!");
            }

            // At least five characters are required because the last four are cut off below, which
            // leaves a non-empty assembly name.
            if (String.IsNullOrEmpty(module_name) || module_name.Length < 5)
            {
                Messages.RedirectErrorPage("必须上传或指定正确的模块文件!");
            }
           
            try
            {
                TagRegister r = new TagRegister();
                // The last four characters of the module name are dropped, for example
                // "Meta.Tags.dll" becomes "Meta.Tags".
                r.Assembly = module_name.Substring(0, module_name.Length-4);
                r.NameSpace = namespaces;
                r.TagPrefix = prefix;

                TagConfig.Register(r);
                // The inputs are cleared only after TagConfig.Register returns, and the rebind
                // then shows the new row.
                module.Text = "";
                nspace.Text = "";
                tag.Text = "";

                GridDataBind();

            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex.ToString());
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                               

                // Cell 3 is the delete link, after the TagPrefix, Assembly and NameSpace columns
                // built in InitGridView.
                LinkButton lb = e.Row.Cells[3].Controls[0] as LinkButton;
                if (lb.Text ==MContext.GetString("cmd_delete"))
                {
                    lb.Attributes.Add("onclick", "return confirm('" + MContext.GetString("msg_delselects") + "');");
                }

            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The data key is the TagPrefix, so removal is by prefix. Errors go to the error
                // page, and the grid is bound again afterwards.
                string id = gridView.DataKeys[e.RowIndex].Value.ToString();

                TagConfig.Remove(id);
            }
            catch (Exception ex)
            {
                Messages.RedirectErrorPage(ex);
            }
            GridDataBind();
        }

        protected void GridDataBind()
        {
            InitGridView();
            // These are the same registrations that TagConfigManager.WritetoConfig walks.
            gridView.DataSource = TagTool.GetTagAssemblys();
            gridView.DataBind();

        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            // TagPrefix is the key that gridView_RowDeleting reads back and passes to
            // TagConfig.Remove.
            gridView.DataKeyNames = new string[] { "TagPrefix" };

            BoundField bf = new BoundField();
            bf.HeaderText = "TagPrefix";
            bf.DataField = "TagPrefix";
            bf.ItemStyle.Width = 60;
            gridView.Columns.Add(bf);


            bf = new BoundField();
            bf.HeaderText = "Assembly";
            bf.DataField = "Assembly";
            bf.ItemStyle.Width = 120;
            gridView.Columns.Add(bf);


            bf = new BoundField();
            bf.HeaderText = "NameSpace";
            bf.DataField = "NameSpace";
            gridView.Columns.Add(bf);


            ButtonField btnField = new ButtonField();


            btnField.ButtonType = ButtonType.Link;
            btnField.CommandName = "delete";
            btnField.Text = MContext.GetString("cmd_delete");
            btnField.ItemStyle.Width = 30;
            btnField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btnField);
        }
    }
}

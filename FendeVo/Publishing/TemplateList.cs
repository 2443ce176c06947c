/*
 * Lists the template pages of one theme and sort, taken from the theme and sort query strings. An
 * administrator can delete, edit, add and import pages and set the default theme.
 * AttachChildControls checks permission, finds the skin's controls, wires their events and binds
 * the grid on every request. Changing either dropdown redirects to a new managetemplate URL
 * instead of filtering on postback, so themeId and sortId always come from the query string.
 * GridDataBind rebuilds the columns through InitGridView before each bind, and
 * gridView_RowDataBound relies on the column order set there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Web;
using Meta;
using System.IO;
using System.Web.UI.WebControls;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using FendeVo;
namespace FendeVo.Publishing
{
    /// <summary>
    /// 站点模板管理列表
    /// </summary>
    public class TemplateList:BaseTemplateControl
    {
        GridView gridView;
        EnumerationDropDownList themeList = null;
        EnumerationDropDownList sort = null;
        /// <summary>
        /// Read from the query string; throughout this class a value of -1 or below is treated as
        /// no selection.
        /// </summary>
        int sortId;
        int themeId;
        Button btAdd;
        Button btSet;
        Button btFiles;
        Label defaultTheme;
        public TemplateList()
        {
            // Skin whose controls are looked up by ID in AttachChildControls.
            this.FileUrl = "skins/TemplateList.ascx";
        }

        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.TemplateConsole);
            sortId = MContext.Current.GetIntFromQueryString("sort");
            themeId = MContext.Current.GetIntFromQueryString("theme");
            gridView = this.FindControl("gridView") as GridView;
            themeList = this.FindControl("themeList") as EnumerationDropDownList;
            sort = this.FindControl("sort") as EnumerationDropDownList;
            btAdd = this.FindControl("btAdd") as Button;
            btSet = this.FindControl("btSet") as Button;
            btFiles = this.FindControl("btFiles") as Button;
            defaultTheme = this.FindControl("defaultTheme") as Label;
            // The site default theme is shown by its enumeration text. A negative setting or an id
            // with no enumeration item both fall through to the localized unknown string.
            int dtid = Meta.Web.Configuration.GeneralConfig.GetIntFromSettings("templatetheme");
            defaultTheme.Text = "";
            if (dtid > -1)
            {
                EnumItem eiTtheme = Enumerations.GetEnumItem(dtid);
                if (eiTtheme != null)
                {
                    defaultTheme.Text = eiTtheme.Text;
                }
            }
            if (defaultTheme.Text == "")
            {
                defaultTheme.Text = MContext.GetString("unknown");
            }
            btAdd.Click += new EventHandler(btAdd_Click);
            btSet.Click += new EventHandler(btSet_Click);
            btFiles.Click += new EventHandler(btFiles_Click);
            themeList.SelectedValue = themeId.ToString();
            themeList.AutoPostBack = true;
            themeList.SelectedIndexChanged += new EventHandler(themeList_SelectedIndexChanged);
            // The sort dropdown is optional in the skin; the other controls are used without a
            // null check, so the skin must contain them.
            if (sort != null)
            {
                sort.SelectedValue = sortId.ToString();
                sort.AutoPostBack = true;
                sort.SelectedIndexChanged += new EventHandler(sort_SelectedIndexChanged);
            }

            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

            // Breadcrumb order is the page title, then the theme name and sort name when those ids
            // resolve.
            SiteMap.AddNode(ResourceManager.GetString("title_managetemplate"));
            if (themeId > -1)
            {
                EnumItem eiTtheme = Enumerations.GetEnumItem(themeId);
                if (eiTtheme != null)
                {
                    SiteMap.AddNode(eiTtheme.Text);
                }
            }
            if (sortId > -1)
            {
                EnumItem es = Enumerations.GetEnumItem(sortId);
                if (es != null)
                {
                    SiteMap.AddNode(es.Text);
                }
            }
            GridDataBind();
        }

        /// <summary>
        /// Registers every file in the theme's template folder that has no template page yet. The
        /// folder is the templatepath setting, or ~/template/, plus the theme Code, so code blue
        /// gives ~/template/blue/. Each new file becomes a page named after the file, so index.htm
        /// gets Name index and FileName index.htm. Any failure, including a missing folder, ends on
        /// the message page with its text.
        /// </summary>
        void btFiles_Click(object sender, EventArgs e)
        {
            List<TemplatePage> lstTemplates = Templates.GetTemplatePages(this.themeId, -1);
            string path = GeneralConfig.GetValue("templatepath");
            if (string.IsNullOrEmpty(path))
            {
                path = "~/template/";
            }
            string strErr = "";
            try
            {
                if (themeId > -1)
                {
                    EnumItem eiTheme = Enumerations.GetEnumItem(themeId);
                    if (eiTheme != null)
                    {
                        path = path + eiTheme.Code + "/";
                        string[] files = Directory.GetFiles(MContext.Current.MapPath(path));
                        foreach (string file in files)
                        {
                            if (!InTemplates(file, lstTemplates))
                            {
                                TemplatePage templatePage = new TemplatePage();
                                templatePage.Name = Path.GetFileNameWithoutExtension(file);
                                templatePage.CreateDate = DateTime.Now;
                                templatePage.FileName = Path.GetFileName(file);
                                templatePage.ThemeId = themeId;
                                Templates.Access(templatePage, ObjectAction.Create);
                            }
                        }
                        GridDataBind();
                    }
                    else
                    {
                        strErr = "请求的主题ID不正确";
                    }
                }
                else
                {
                    strErr = "未指定主题ID";
                }
            }
            catch(Exception ex)
            {
                strErr = ex.Message;
            }
            // An empty strErr means the import finished; only then does the rebuilt grid stay on
            // the page.
            if (strErr.Length > 0)
                Messages.RedirectMessagePage("错误信息", "未能完成,在执行的过程中发生了错误:" + strErr);


        }

        /// <summary>
        /// Compares file names only, ignoring case and directory, so Index.HTM in the folder
        /// matches a page stored as index.htm.
        /// </summary>
        bool InTemplates(string vfile, List<TemplatePage> list)
        {
            string fileName = Path.GetFileName(vfile);
            foreach (TemplatePage tp in list)
            {
                if (tp.FileName.ToLower() == fileName.ToLower())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Redirects with the new sort and the current theme, so the list is rebuilt from the query
        /// string.
        /// </summary>
        void sort_SelectedIndexChanged(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.FormatUrl("managetemplate", themeId, sort.SelectedValue));
        }

        /// <summary>
        /// Only an actual selection (id above -1) is saved as the site template theme.
        /// </summary>
        void btSet_Click(object sender, EventArgs e)
        {
            if ((themeList.SelectedId) > -1)
            {
                SiteConfig.Instance().TemplateTheme = themeList.SelectedId;
                ConfigManager.SaveConfig(SiteConfig.Instance());
            }
        }

        void btAdd_Click(object sender, EventArgs e)
        {
            string url = Urls.GetUrl("templateeditor");
            // Carries the current theme and sort to the editor; for example, theme 3 and sort 5
            // append ?theme=3&sort=5.
            url = url + "?theme=" + themeList.SelectedValue + "&sort=" + this.sortId;
            MContext.Current.Redirect(url);
        }
        void themeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Context.Response.Redirect(Urls.FormatUrl("managetemplate", themeList.SelectedValue, sortId));
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                // Cell 6 is the seventh column added by InitGridView, the delete ButtonField, so
                // reordering the columns there breaks this lookup. The confirm is attached only
                // when the link text equals the localized delete text.
                LinkButton btDelete = e.Row.Cells[6].Controls[0] as LinkButton;
                if (btDelete.Text == MContext.GetString("cmd_delete"))
                {
                    btDelete.Attributes.Add("onclick", "return confirm('" +
                        MContext.GetString("msg_delselects") + "');");
                }
            }
        }
        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The key comes from DataKeyNames, set to Id in InitGridView, indexed by the row
                // that raised the delete command.
                int templateId = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                TemplatePage templatePage = Templates.GetTemplatePage(templateId);
                Templates.Access(templatePage, ObjectAction.Delete);
            }
            catch (Exception ex)
            {
                Meta.Web.Messages.RedirectErrorPage(ex);
            }

            // Rebinding afterwards drops the deleted page from the grid.
            GridDataBind();
        }
        /// <summary>
        /// Rebuilds the columns and reloads the pages for the current theme and sort. Any exception
        /// during the load or bind is caught and ignored, leaving the grid unbound.
        /// </summary>
        protected void GridDataBind()
        {
            try
            {
                InitGridView();
                gridView.DataSource = Templates.GetTemplatePages(themeId, sortId);
                gridView.DataBind();
            }
            catch { }
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            // Clearing first lets this run on every bind without duplicating columns.
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "Id" };
            BoundField bf;

            
            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_name");
            bf.DataField = "name";
            bf.ItemStyle.Width = 80;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_fileName");
            bf.DataField = "filename";
            bf.ItemStyle.Width = 80;
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_description");
            bf.DataField = "Description";
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_creationdate");
            bf.ItemStyle.Width = 140;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            bf.DataField = "createdate";
            gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = MContext.GetString("cpt_modifyDate");
            bf.ItemStyle.Width = 140;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            bf.DataField = "ModifyDate";
            gridView.Columns.Add(bf);

            HyperLinkField hlf = new HyperLinkField();
            hlf.DataNavigateUrlFields = new string[] { "ID" };
            // The {0} slot takes each row's ID, so id 12 links to the editor URL followed by
            // ?id=12.
            hlf.DataNavigateUrlFormatString = Urls.GetUrl("templateeditor")+"?id={0}";
            hlf.Text = MContext.GetString("cmd_edit");
            hlf.ItemStyle.Width = 50;
            hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(hlf);

            ButtonField btField = new ButtonField();
            btField.ButtonType = ButtonType.Link;
            // The command name delete makes GridView raise RowDeleting, which gridView_RowDeleting
            // handles.
            btField.CommandName = "delete";
            btField.Text = MContext.GetString("cmd_delete");
            btField.ItemStyle.Width = 50;
            btField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(btField);

        }


    }
}

/*
 * Runs the template management page for one theme, loading its layout from templets.ascx.
 * AttachChildControls checks design access, picks the theme from "t" or the site default, and
 * wires the buttons and grid events. The grid columns are rebuilt and rebound to the theme's
 * template pages on every request. Delete, build, search and create-folder actions change data,
 * then refresh the tabs or the grid. Sub-themes appear as tab links, and the breadcrumb follows
 * the theme's ancestors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Data;
using Meta.Web.UI;
using Meta.Contents;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class Templets : BaseTemplateControl
    {
        private GridView gridView;
        private TextBox extension;
        private TextBox folder;
        private Button createfolder;
        private int themeId = 0;
        /// <summary>
        /// Extensions that mark a row as an image, which turns off its edit link and points its
        /// preview at the file itself.
        /// </summary>
        private string[] imgFileTypes = new string[] { ".jpg", ".jpeg", ".jpe", ".gif", ".png" };
        private Button add, search, files;
        private Literal theme, sorts;
        private EnumItem themeItem;

        private bool IsImgFile(string fileName)
        {
            return StringHelper.InArray(System.IO.Path.GetExtension(fileName), imgFileTypes, true);
        }
        /// <summary>
        /// Client helper hooked to the extension box's onfocus: it empties the box only while it
        /// still holds its default text, and its onblur puts the default back if the box is left
        /// empty.
        /// </summary>
        string script = @"
<script type='text/javascript' >
 function setInputValue(input){
	if (input.value==input.defaultValue) {
		input.value='';
	}
	input.onblur = function(){
		input.value==''?input.value=input.defaultValue:'';
	}
}
</script> ";
        public Templets()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("templets.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(PermissionKey.design, PermissionOption.Access);
            // The theme id falls back to the site's configured template theme when the query has
            // no "t"; every later lookup, link and grid query uses this id.
            this.themeId = MContext.GetIntFromQueryString("t", SiteConfig.GetConfig().TemplateTheme);
            themeItem = Dictionarys.GetDDItem(themeId);
            gridView = this.FindControl("gridView") as GridView;
            add = this.FindControl("add") as Button;
            search = this.FindControl("search") as Button;
            extension = this.FindControl("extension") as TextBox;
            files = this.FindControl("files") as Button;
            createfolder = this.FindControl("createfolder") as Button;
            folder = this.FindControl("folder") as TextBox;
            theme = this.FindControl("theme") as Literal;
            sorts = this.FindControl("sorts") as Literal;
            // themeItem must exist at this point, and SetSortTabs also reads it.
            theme.Text = themeItem.Code;
            extension.Attributes.Add("onfocus", "setInputValue(this)");

            // Opens the site file dialog at templets/ plus the theme's path, then returns false so
            // the button causes no postback.
            files.OnClientClick = DivDialog.GetDialogScript(this.ResolveUrl(Urls.GetUrl("sitefiles")) + "?cif=templets/" + Dictionarys.GetPathString(themeItem, true, "/"), 760, 520) + ";return false;";
            add.Click += new EventHandler(add_Click);
            search.Click += new EventHandler(search_Click);
            createfolder.Click += new EventHandler(createfolder_Click);
            // Handlers are attached on every request so that postback events, raised later in the
            // page life cycle, find them.
            gridView.RowDeleting += new GridViewDeleteEventHandler(gridView_RowDeleting);
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);
            SetSortTabs();
            SiteMap.AddNode(GetLang("manage", " templets"));
            Personals.Set(GetLang("default", " templets"), this.Page.Request.Url.PathAndQuery);
            if (themeItem != null)
            {
                EnumItem[] items = Dictionarys.GetParentList(themeItem);
                foreach (EnumItem item in items)
                {
                    SiteMap.AddNode(item.Code, this.Page.Request.Path + "?t=" + item.Id);
                }
                SiteMap.AddNode(themeItem.Code);
            }
            // The grid is bound here, before postback events run, so handlers that change data
            // must bind again, as delete and search do.
            GridDataBind();

        }

        /// <summary>
        /// Adds a child theme under the current one; removes the cached "enum-theme" entry before
        /// rebuilding the tabs. An empty name does nothing.
        /// </summary>
        private void createfolder_Click(object sender, EventArgs e)
        {
            if (folder.Text != "")
            {
                EnumItem item = new EnumItem();
                item.Code = folder.Text;
                item.EnumType = "theme";
                item.ParentId = themeId;
                DataHelper.Execute(item, ActionType.Insert);
                MCache.Remove("enum-theme");
                SetSortTabs();
            }
        }

        /// <summary>
        /// Rebuilds the tab markup from scratch: one link per child theme, plus a back link when
        /// the theme has a parent, meaning its ParentId is above -1.
        /// </summary>
        private void SetSortTabs()
        {
            this.sorts.Text = "";
            List<EnumItem> childs = Dictionarys.GetChilds("theme", themeId);
            foreach (EnumItem item in childs)
            {
                this.sorts.Text += "<li><a href='" + this.Page.Request.Path + "?t=" + item.Id + "'>" + item.Code + "</a></li>";
            }
            if (themeItem.ParentId > -1)
            {
                this.sorts.Text += "<li><a href='" + this.Page.Request.Path + "?t=" + themeItem.ParentId + "'>" + ResourceLoader.GetString("back") + "</a></li>";
            }
        }

        /// <summary>
        /// The build command's argument is a row index, which DataKeys maps to the template page id
        /// before the static page is generated; any failure is shown in a dialog.
        /// </summary>
        void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "build")
            {
                try
                {
                    int id = int.Parse(e.CommandArgument.ToString());
                    int pageId = int.Parse(gridView.DataKeys[id].Value.ToString());
                    TemplatePage page = Templates.GetTemplatePage(pageId);
                    GeneratHtml.GeneratStaticPage(page);
                }
                catch (Exception ex)
                {
                    DivDialog.ShowDialog(ex.Message);
                }
            }
        }

        void search_Click(object sender, EventArgs e)
        {
            // The tabs and grid are refreshed only when Templates.Search returns true.
            if (Templates.Search(extension.Text, themeId))
            {
                SetSortTabs();
                GridDataBind();
            }
        }

        void add_Click(object sender, EventArgs e)
        {
            string url = Urls.GetUrl("templet");
            url += "?t=" + themeId;
            MContext.Redirect(url);
        }

        /// <summary>
        /// Cell indexes follow the column order set in InitGridView: 4 is edit, 5 preview, 6 build,
        /// 7 delete.
        /// </summary>
        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                TemplatePage page = e.Row.DataItem as TemplatePage;
                LinkButton bt = e.Row.Cells[6].Controls[0] as LinkButton;
                // Build is disabled for pages that aren't static.
                if (page.IsStaticPage == false)
                {
                    bt.Enabled = false;
                }
                HyperLink fl;
                // For image files, edit is disabled and preview points at the file's full name in
                // a new window.
                if (IsImgFile(page.FileName))
                {
                    fl = e.Row.Cells[4].Controls[0] as HyperLink;
                    fl.Enabled = false;
                    fl = e.Row.Cells[5].Controls[0] as HyperLink;
                    fl.NavigateUrl = page.GetFullName;
                    fl.Target = "_blank";
                }
                bt = e.Row.Cells[7].Controls[0] as LinkButton;
                // Delete asks for confirmation before posting back.
                DivDialog.RegistPostBackConfirm(bt, GetLang("are you sure you want to delete") + "?");
            }
        }

        void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // RowIndex maps through DataKeys (key "Id") to the page id; errors are shown in a
                // dialog, and the grid is rebound either way.
                int pageId = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
                TemplatePage page = Templates.GetTemplatePage(pageId);
                Templates.Access(page, ActionType.Delete);
            }
            catch (Exception ex)
            {
                DivDialog.ShowDialog(ex.Message);
            }
            this.GridDataBind();
        }
        protected void GridDataBind()
        {
            InitGridView();
            gridView.DataSource = Templates.GetTemplatePages(themeId);
            gridView.DataBind();

        }
        /// <summary>
        /// Columns are cleared and added again on each bind so repeated calls don't stack
        /// duplicates; their order fixes the cell indexes used in gridView_RowDataBound.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "Id" };
            BoundField f = new BoundField();
            f.HeaderText = GetLang("Name");
            f.DataField = "name";
            f.ItemStyle.Width = Unit.Pixel(80);
            gridView.Columns.Add(f);

            f = new BoundField();
            f.HeaderText = GetLang("File" ,"name");
            f.DataField = "filename";
            gridView.Columns.Add(f);


            f = new BoundField();
            f.HeaderText = GetLang("Create", "date");
            f.ItemStyle.Width = Unit.Pixel(140);
            f.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            f.DataField = "createdate";
            gridView.Columns.Add(f);

            f = new BoundField();
            f.HeaderText = GetLang("Last", "change");
            f.ItemStyle.Width = Unit.Pixel(140);
            f.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            f.DataField = "ModifyDate";
            gridView.Columns.Add(f);

            HyperLinkField p = new HyperLinkField();
            p.DataNavigateUrlFields = new string[] { "ID" };
            p.DataNavigateUrlFormatString = Urls.GetUrl("templet") + "?id={0}";
            p.Text = GetLang("Edit");
            p.ItemStyle.Width = Unit.Pixel(30);
            p.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(p);

            p = new HyperLinkField();
            p.DataNavigateUrlFields = new string[] { "ID"};
            // The id is placed into the link only where the tpview URL holds a {0} placeholder.
            p.DataNavigateUrlFormatString = Urls.GetUrl("tpview");
            p.Target = "_blank";
            p.Text = GetLang("Preview");
            p.ItemStyle.Width = Unit.Pixel(30);
            p.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(p);

            ButtonField b = new ButtonField();
            b.ButtonType = ButtonType.Link;
            b.CommandName = "build";
            b.Text = GetLang("Build");
            b.ItemStyle.Width = Unit.Pixel(30);
            b.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(b);

            b = new ButtonField();
            b.ButtonType = ButtonType.Link;
            b.CommandName = "Delete"; // Mono's GridView raises RowDeleting for this name only in this case
            b.Text = GetLang("Delete");
            b.ItemStyle.Width = Unit.Pixel(30);
            b.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(b);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registers the helper script once per type, keyed by the class's full name.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.ClientID))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().FullName, script);
            }
        }
    }
}

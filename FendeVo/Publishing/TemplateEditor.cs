/*
 * Edits a template page: CreateObject loads the page named by the Id query value, or builds a new
 * one for the theme and sort in the query, and SaveData stores it back. CreateObject also fixes
 * the edit mode, the return URL and the breadcrumb, and shows the online-editor button only for
 * existing pages. Because SaveData reads editMode and online_Click reads page, both rely on
 * CreateObject having run first on the same request.
 */
using System;
using System.Text;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.UC;
using System.Web.UI.WebControls;

namespace FendeVo.Publishing
{
    public class TemplateEditor : Meta.Controls.ObjectEditorControl
    {
        public TemplateEditor()
        {
            this.FileUrl = "skins/TemplateEditor.ascx";
        }

        bool editMode;
        TemplatePage page;

        protected override object CreateObject()
        {
            // Requires Admin access to the template console before anything is loaded or created.
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.TemplateConsole);
            editMode = false;
            Meta.Web.CurrentContext context = MContext.Current;
            int id = context.GetIntFromQueryString("Id");
            if (id > -1)
            {
                editMode = true;
                page = Templates.GetTemplatePage(id);
                if (page == null) Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
            }
            else
            {
                page = new TemplatePage();
                page.CreateDate = DateTime.Now;
                int themeId = context.GetIntFromQueryString("theme");
                // Theme and sort come straight from the query and stay -1 when those values are
                // absent.
                page.ThemeId = themeId;
                int sortId = context.GetIntFromQueryString("sort");
                page.SortId = sortId;
            }
            // Returns to the template list for the page's theme and sort, for both new and
            // existing pages.
            this.RedirectUrl = Meta.Urls.FormatUrl("managetemplate", page.ThemeId, page.SortId);
            SiteMap.AddNode(ResourceManager.GetString("title_managetemplate"), RedirectUrl);
            SiteMap.AddNode(ResourceManager.GetString("title_templateeditor"));
            Button online = this.FindControl("online") as Button;
            // The assignment sets Visible and tests it in one step: the button shows, and gets a
            // handler, only for an existing page.
            if (online.Visible = id > -1)
            {
                online.Click += new EventHandler(online_Click);
            }
            return page;
        }

        void online_Click(object sender, EventArgs e)
        {
            // The online editor gets the template file's URL, plus the return URL as the "ret"
            // value.
            MContext.Current.Redirect(Meta.Urls.FormatUrl("onlineeditor", this.page.GetFileUrl) + "&ret=" + RedirectUrl);
        }

        protected override void SaveData()
        {
            // The base save runs before the page is handed to Templates.Access.
            base.SaveData();
            // editMode, fixed in CreateObject, decides between Update and Create.
            Templates.Access((TemplatePage)DataSource, editMode ? ObjectAction.Update : ObjectAction.Create);
        }
    }
}

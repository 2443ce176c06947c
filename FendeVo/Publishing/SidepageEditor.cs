/*
 * Creates or edits a side page through ObjectEditorControl. CreateObject loads the page named by
 * the pageId query value or makes a new one, and SaveData stores it. editMode is set in
 * CreateObject and tells SaveData whether to pass Operate.Edit or Operate.Create to
 * SidepageManager.Access, so CreateObject must have run on the same instance first.
 */
using Meta.Portal;
using Meta.Portal.Channels;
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
    public class SidepageEditor : ObjectEditorControl
    {
        private bool editMode;
        public SidepageEditor()
        {
            this.FileUrl = "skins/SidepageEditor.ascx";

        }

        /// <summary>
        /// A pageId above -1 means an existing page is being edited, and an unknown id goes to the
        /// error page. RedirectUrl sends the user back to the side page list, and the breadcrumb
        /// runs builder, list, editor.
        /// </summary>
        protected override object CreateObject()
        {
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.HtmlAdmin);
            editMode = false;
            Sidepage page = null;
            MContext context = MContext.Current;
            int pageId = context.GetIntFromQueryString("pageId");
            if (pageId > -1)
            {
                editMode = true;
                page = SidepageManager.GetSidepage(pageId);
                if (page == null) Messages.RedirectErrorPage(new MetaException(ExceptionType.InvalidArgement).Message);
            }
            else
            {
                page = new Sidepage();
            }
            this.RedirectUrl = Urls.GetUrl("sidepagelist");
            SiteMap.AddNode(ResourceManager.GetString("title_builder"), Urls.GetUrl("build"));
            SiteMap.AddNode(ResourceManager.GetString("title_sidepagelist"), Urls.GetUrl("sidepagelist"));
            SiteMap.AddNode(ResourceManager.GetString("title_Sidepageeditor"));
            return page;
        }

        protected override void SaveData()
        {
            // Saving requires HtmlAdmin, the same permission as the check made
            // on load.
            Validator.Check(PermissionAccess.Admin, ConsolePermissions.HtmlAdmin);
            // base.SaveData runs first. The Sidepage held in DataSource is then passed to
            // SidepageManager.Access, marked as an edit or a create according to editMode.
            base.SaveData();
            SidepageManager.Access((Sidepage)DataSource, editMode ? Operate.Edit : Operate.Create);
        }
    }
}

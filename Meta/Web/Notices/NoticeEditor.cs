/*
 * Backs the notice editing form. CreateObject checks read permission, loads the notice named by
 * the noticeId query value or builds a new one stamped with the current user, and records which
 * case applies in editMode. Update then checks modify or add permission according to that flag and
 * saves through NoticeAccess.Access, which also clears the notice cache.
 */
using System;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Notices
{
    /// <summary>
    /// NoticeEditor 的摘要说明
    /// </summary>
    public class NoticeEditor : ObjectEditorControl
    {
        /// <summary>
        /// Set by CreateObject and read by Update, so CreateObject must run first on the same
        /// instance for the right permission and action to be chosen.
        /// </summary>
        bool editMode = false;
        public NoticeEditor()
        {
            FileUrl = "skins/modules/NoticeEditor.ascx";
            RedirectUrl = Urls.GetUrl("managenotices");
        }
        protected override object CreateObject()
        {
            Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Read);

            editMode = false;
            Notice notice = null;
            Meta.Web.CurrentContext portal = MContext.Current;

            int noticeid = MContext.Current.GetIntFromQueryString("noticeId");
            // Any id of 0 or more selects edit mode; a cached copy may be reused because the view
            // count flag is false.
            if (noticeid > -1)
            {
                editMode = true;
                notice = NoticeAccess.GetNotice(noticeid, false);
                if (notice == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
                }
            }
            else
            {
                notice = new Notice();
                notice.CreateDate = DateTime.Now;
                notice.UserId = portal.User.UserId;
                notice.UserName = portal.UserName;
            }
            SiteMap.AddNode(ResourceManager.GetString("title_managenotices"), Urls.GetUrl("managenotices"));
            SiteMap.AddNode(ResourceManager.GetString("title_noticeeditor"));
            return notice;
        }
        protected override void Update(object data)
        {

            if (editMode)
            {
                Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Modify);
            }
            else
            {
                Permissions.AccessCheck(Notice.PermissionID, PermissionAccess.Add);
            }
            Notice notice = (Notice)data;
            NoticeAccess.Access(notice, editMode ? ObjectAction.Update : ObjectAction.Create);
        }
    }
}

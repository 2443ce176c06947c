/*
 * Edits a user group, held as an EnumItem of type sys_usergroup, through the groupeditor skin,
 * with grouplist as its redirect URL. CreateObject decides between editing and creating from the
 * groupId query value and records the choice in editMode. SaveData later reads editMode to pick
 * Update or Create. So CreateObject must run before SaveData on the same instance.
 */
using System.Web;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;

using Meta.Web.Security;
using Meta.Passport;
using System.Security.Permissions;

namespace Meta.UC.Controls
{
    public class GroupEditor : ObjectEditorControl
    {
        private bool editMode = false;
        public GroupEditor()
        {
            FileUrl = "skins/ucenter/groupeditor.ascx";
            RedirectUrl = Urls.GetUrl("grouplist");
        }

        protected override object CreateObject()
        {
            // Editing and creating both require PermissionAccess.Delete.
            Validator.Check(PermissionAccess.Delete);
            this.editMode = false;
            EnumItem o = null;

            int id = MContext.Current.GetIntFromQueryString("groupId");
            if (id > -1)
            {
                editMode = true;
                o = Enumerations.GetEnumItem(id);
                if (o == null)
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
            }
            else
            {
                o = new EnumItem();
                o.EnumType = "sys_usergroup";
                // A new group is stored at top level, with Parent -1.
                o.Parent = -1;
            }
            return o;
        }

        protected override void SaveData()
        {
            base.SaveData();
            Enumerations.EnumItemAccess((EnumItem)DataSource, editMode ? ObjectAction.Update : ObjectAction.Create);
        }
    }
}

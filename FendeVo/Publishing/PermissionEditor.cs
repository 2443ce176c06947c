/*
 * Edits one role's access entry for one permission id, both taken from the query string.
 * AttachChildControls turns away system roles and unknown roles, then loads the existing entry or
 * starts a new one. When editing, it fills the option controls from that entry, and it builds the
 * trail back to the role's permission list. btOK_Click writes the options into the entry's bits,
 * updates or creates it according to editMode, resets the channel tree and returns to that list.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Publishing
{
    public class PermissionEditor : BaseTemplateControl
    {
        private MContext context = MContext.Current;
        private Literal litInfo;
        private Button btOK;
        private Button btCancel;
        private StateOption viewState;
        private StateOption readState;
        private StateOption postState;
        private StateOption replyState;
        private StateOption editState;
        private StateOption deleteState;
        private StateOption adminState;
        /// <summary>
        /// Starts true and becomes false only when no entry exists for the role and permission id,
        /// which switches the save from update to create.
        /// </summary>
        private bool editMode = true;

        private int roleId;

        /// <summary>
        /// Loaded in AttachChildControls and read again by btOK_Click, so the click handler relies
        /// on that method having run first on the same request.
        /// </summary>
        private Permission perm;
        /// <summary>
        /// 权限编辑模块
        /// </summary>
        public PermissionEditor()
        {
            this.FileUrl = "skins/PermissionEditor.ascx";
        }
        protected override void AttachChildControls()
        {
            Validator.Check(PermissionAccess.Admin, Meta.UC.Validator.MemberAdmin);

            roleId = context.GetIntFromQueryString("roleId");
            int permissionId = context.GetIntFromQueryString("permId");
            // System roles are sent to the error page here, before the role itself is looked up.
            if (Meta.UC.SystemRoles.InSystemRoles(roleId))
            {
                Messages.RedirectErrorPage("该角色禁用");
            }

            Role administratorRole = Roles.GetRole(roleId);

            if (administratorRole == null)
            {
                Messages.RedirectErrorPage(new MetaException(ExceptionType.RecordNotExist));
            }

            // The entry is keyed by both the permission id and the role id; when none is found, a
            // new entry carrying those two ids is started instead.
            perm = Permissions.GetPermission(permissionId, roleId);
            if (perm == null)
            {
                editMode = false;
                perm = new Permission();
                perm.PermissionId = permissionId;
                perm.RoleId = roleId;
            }

            viewState = FindControl("viewState") as StateOption;
            readState = FindControl("readState") as StateOption;
            postState = FindControl("postState") as StateOption;
            replyState = FindControl("replyState") as StateOption;
            editState = FindControl("editState") as StateOption;
            deleteState = FindControl("deleteState") as StateOption;
            adminState = FindControl("adminState") as StateOption;
            btOK = FindControl("btOK") as Button;
            btCancel = FindControl("btCancel") as Button;
            litInfo = FindControl("litInfo") as Literal;

            if (btOK != null)
            {
                btOK.Click += new EventHandler(btOK_Click);
            }


            if (btCancel != null)
            {
                btCancel.Click += new EventHandler(btCancel_Click);
            }

            if (litInfo != null)
            {
                // The info line joins the role name and permission id; a role named Editors with
                // id 12 shows Editors:12.
                litInfo.Text = administratorRole.RoleName + ":" + permissionId;
            }

            // Options are loaded from the entry only in edit mode; a new entry leaves them at the
            // controls' own defaults.
            if (editMode)
            {
                viewState.Allow = perm.View;
                readState.Allow = perm.Read;
                postState.Allow = perm.Post;
                replyState.Allow = perm.Reply;
                editState.Allow = perm.Edit;
                deleteState.Allow = perm.Delete;
                adminState.Allow = perm.Administer;
            }

            SiteMap.AddNode(MContext.GetString("title_manageroles"), Urls.GetUrl("rolelist"));

            // The trail runs role list, role editor, role permission list, then this editor, with
            // the middle two links built from roleId.
            SiteMap.AddNode(administratorRole.RoleName, Urls.FormatUrl("roleeditor", roleId));
            SiteMap.AddNode(MContext.GetString("title_rolepermissions"), Urls.FormatUrl("rolepermission", roleId));
            SiteMap.AddNode(MContext.GetString("title_permissioneditor"));
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            context.Redirect(Urls.FormatUrl("rolepermission", roleId));
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            perm.SetBit(PermissionAccess.Read, viewState.AccessControlEntry);
            perm.SetBit(PermissionAccess.Read, readState.AccessControlEntry);
            perm.SetBit(PermissionAccess.Add, postState.AccessControlEntry);
            perm.SetBit(PermissionAccess.Add, replyState.AccessControlEntry);
            perm.SetBit(PermissionAccess.Modify, editState.AccessControlEntry);
            perm.SetBit(PermissionAccess.Delete, deleteState.AccessControlEntry);
            perm.SetBit(PermissionAccess.Admin, adminState.AccessControlEntry);
            // The bits are set on the entry loaded earlier, which is then saved as an update or a
            // create according to editMode, and the channel tree is reset afterwards.
            if (editMode)
            {
                Permissions.Update(perm);
            }
            else
            {
                Permissions.Create(perm);
            }

            ChannelTree.ResetTree();
            this.context.Redirect(Urls.FormatUrl("rolepermission", roleId));
        }
    }
}

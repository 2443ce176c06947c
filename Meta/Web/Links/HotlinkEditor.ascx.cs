/*
 * Edits one link. CreateObject decides between editing and creating from the "id" query value, and
 * SaveData checks the permission for that mode and then writes the link through
 * HotlinkAccess.Access. The editMode field carries that decision from one method to the other, so
 * CreateObject must run before SaveData; if it does not, editMode keeps its false default and the
 * save is treated as a create.
 */
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Links
{
    public class HotlinkEditor : ObjectEditorControl
    {
        /// <summary>
        /// Set by CreateObject and read by SaveData, where it picks both the permission that is
        /// checked and the Create or Update action.
        /// </summary>
        bool editMode = false;

        public HotlinkEditor()
        {
            FileUrl = "skins/modules/hotlinkeditor.ascx";
            RedirectUrl = Urls.GetUrl("linklist");
        }

        public bool PermissionValidate
        {
            get
            {
                // ViewState has no entry until the property is set, and a missing entry reads as
                // false.
                object val = this.ViewState["PermissionValidate"];
                return val == null ? false : (bool)val;
            }

            set
            {
                this.ViewState["PermissionValidate"] = value;
            }
        }

        /// <summary>
        /// Creates the object.
        /// </summary>
        protected override object CreateObject()
        {
            // Only the Modify check is made here, for new links as well as for existing ones.
            if (PermissionValidate)
            {
                Permissions.AccessCheck(Hotlink.PermissionID, PermissionAccess.Modify);
            }

            this.editMode = false;
            Hotlink hotlink = null;
            int id = MContext.Current.GetIntFromQueryString("id");

            // Any id of 0 or more is treated as an existing link: for example, ?id=5 loads link 5,
            // while a value below 0 starts a new one.
            if (id > -1)
            {
                this.editMode = true;
                hotlink = HotlinkAccess.GetHotlink(id);

                if (hotlink == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound));
                }
            }
            else
            {
                hotlink = new Hotlink();
                // A new link's approval state starts as NotSet.
                hotlink.State = ApproveState.NotSet;
            }

            SiteMap.AddNode(ResourceManager.GetString("title_managelinks"), Urls.GetUrl("managelinks"));
            SiteMap.AddNode(ResourceManager.GetString("title_linkeditor"));

            return hotlink;
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        protected override void SaveData()
        {
            if (editMode)
                Permissions.AccessCheck(Hotlink.PermissionID, PermissionAccess.Modify);
            else
                Permissions.AccessCheck(Hotlink.PermissionID, PermissionAccess.Add);

            // The base save runs first, and the provider write then uses DataSource cast to
            // Hotlink.
            base.SaveData();

            HotlinkAccess.Access((Hotlink)DataSource, (editMode) ? ObjectAction.Update : ObjectAction.Create);
        }
    }
}

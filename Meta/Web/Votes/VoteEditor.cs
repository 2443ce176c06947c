/*
 * Editor control that supplies the Vote to edit and then saves it. CreateObject checks read
 * permission, loads the vote named by the voteId query string or prepares a new one, and adds
 * breadcrumb nodes. Update checks modify or add permission depending on the path CreateObject
 * took, then passes the vote to VoteAccess.Access. The editMode field carries that choice between
 * the two calls, so CreateObject must run on the same instance before Update.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
namespace Meta.Web.Votes
{
    public  class VoteEditor : ObjectEditorControl
    {
        private bool editMode;
        public VoteEditor()
        {
            base.FileUrl = "skins/modules/VoteEditor.ascx";
            base.RedirectUrl = Meta.Urls.GetUrl("managevotes");
        }

        /// <summary>
        /// Kept in ViewState so it survives postbacks; it reads false until it is set.
        /// </summary>
        public bool PermissionValidate
        {
            get
            {
                object v=ViewState["PermissionValidate"];
                return v != null && (bool)v;
            }
            set
            {
                ViewState["PermissionValidate"] = value;
            }
        }

        protected override object CreateObject()
        {
            Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Read);
            
            this.editMode=false;
            Vote v = null;
            int voteid = MContext.Current.GetIntFromQueryString("voteId");
            
            // Only an id above -1 selects edit mode; any other value starts a new vote.
            if (voteid > -1)
            {
                
                this.editMode = true;
                v= VoteAccess.GetVote(voteid);
                
                if (v == null)
                {
                    Messages.RedirectErrorPage(new MetaException(
                        ExceptionType.Data_NotFound).Message);
                }

            }else{
                v = new Vote();
                v.CreateDate = DateTime.Now;
                v.BeginDate = DateTime.Now;
                // A new vote runs by default from now until ten days later.
                v.EndDate = DateTime.Now.AddDays(10);
            }
            Meta.Web.Common.SiteMap.AddNode(
                ResourceManager.GetString("title_managevotes"),
                Meta.Urls.GetUrl("managevotes"));
            Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_voteeditor"));
            return v;
        }

        protected override void Update(object data)
        {
            if (this.editMode)
            {
                Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Modify);
            }
            else
            {
                Meta.Passport.Permissions.AccessCheck(Vote.PermissionID, PermissionAccess.Add);
            }
            // The action matches the permission checked above: Update for edit mode, Create
            // otherwise.
            VoteAccess.Access((Vote)data, editMode ? ObjectAction.Update : ObjectAction.Create);
        }

    }
}

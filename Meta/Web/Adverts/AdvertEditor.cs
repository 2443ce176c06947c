/*
 * Edit page for one advert. CreateObject loads the advert named by the advertId query value, or
 * starts a new ImageOrFlash advert, and Update saves it through AdvertAccess as an update or a
 * create. The mode is kept in the editMode field set by CreateObject, so Update sees the right
 * mode only if CreateObject ran earlier on the same instance.
 */
using System.Data;
using System.IO;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;


namespace Meta.Web.Adverts
{
    public class AdvertEditor : ObjectEditorControl
    {
        public AdvertEditor()
        {
            FileUrl = "skins/modules/adverteditor.ascx";
            RedirectUrl = Urls.GetUrl("advertlist");
        }

        public bool PermissionValidate
        {
            get
            {
                object obj = ViewState["PermissionValidate"];
                // Defaults to false, which skips the Add check in CreateObject.
                return (obj == null) ? false : (bool)obj;
            }
            set { ViewState["PermissionValidate"] = value; }
        }

        bool editMode = false;

        protected override object CreateObject()
        {
            if (PermissionValidate)
                Permissions.AccessCheck(Advert.PermissionID, PermissionAccess.Add);
            editMode = false;

            Advert advert = null;
            int advertId = MContext.Current.GetIntFromQueryString("advertId");

            // GetIntFromQueryString yields -1 here for "no id", which means a new advert. An
            // unknown id redirects to the error page.
            if (advertId > -1)
            {
                editMode = true;
                advert = AdvertAccess.GetAdvert(advertId);
                if (advert == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
                }
            }
            else
            {
                advert = new Advert();
                advert.AdType = AdvertType.ImageOrFlash;
            }

            SiteMap.AddNode(ResourceManager.GetString("title_manageads"), Urls.GetUrl("manageads"));
            SiteMap.AddNode(ResourceManager.GetString("title_adeditor"));

            return advert;
        }

        protected override void Update(object data)
        {
            // Editing needs the Modify permission; creating needs Admin.
            if (editMode)
                Permissions.AccessCheck(Advert.PermissionID, PermissionAccess.Modify);
            else
                Permissions.AccessCheck(Advert.PermissionID, PermissionAccess.Admin);

            AdvertAccess.Access((Advert)data, editMode ? ObjectAction.Update : ObjectAction.Create);
        }
    }
}

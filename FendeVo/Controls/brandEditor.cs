/*
 * Loads or prepares a Brand for the editor form, then saves it with the permission that fits the
 * case. CreateObject either loads the brand named by brandId, or builds a new brand under the
 * brand named by parentid. It also sets the return URL, locks the sort and group lists for child
 * brands, sets up the logo preview and adds breadcrumb nodes. Update relies on the editMode flag
 * that CreateObject set on the same instance, so CreateObject must run first.
 */
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

using FendeVo.Products;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using SiteMap = Meta.Web.Common.SiteMap;

namespace FendeVo.Controls
{
    public class BrandEditor : ObjectEditorControl
    {
        public BrandEditor()
        {
            FileUrl = "skins/BrandEditor.ascx";
        }
        /// <summary>
        /// Written by CreateObject and read by Update to choose between the Modify/Update path and
        /// the Add/Create path.
        /// </summary>
        bool editMode = false;
        protected override object CreateObject()
        {
            // Read access is required on both the edit path and the create path, before anything
            // is loaded.
            Permissions.AccessCheck(Brand.PermissionID, (int)PermissionAccess.Read);
            editMode = false;
            Brand brand = null;
            int brandId = MContext.Current.GetIntFromQueryString("brandId");
            
            // Any brandId above -1 is treated as editing an existing brand; otherwise a new brand
            // is created.
            if (brandId > -1)
            {
                editMode = true;
                brand = Brands.GetBrand(brandId);
                if (brand == null) {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
                }
            }
            else
            {
                brand = new Brand();
                brand.ParentId = MContext.Current.GetIntFromQueryString("parentid");
                if (brand.ParentId > -1)
                {
                    Brand p = Brands.GetBrand(brand.ParentId);
                    if (p == null) {
                        Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
                    }
                    // A child brand takes its sort and group from its parent, so both are copied
                    // here rather than chosen in the form.
                    brand.SortId = p.SortId;
                    brand.GroupId = p.GroupId;
                }
            }

            string lastTitle = MContext.Current.QueryString["code"];
            RedirectUrl = Urls.FormatUrl("managebrands",lastTitle);
            EnumerationLinkageList sortList = FindControl("sortid") as EnumerationLinkageList;
            // For child brands, sort and group come from the parent (see above), so their lists
            // are disabled; the group list may be absent from the skin.
            if (brand.ParentId > -1)
            {
                sortList.Enabled = false;
                EnumerationDropDownList groupList = FindControl("groupid") as EnumerationDropDownList;
                if (groupList != null) groupList.Enabled = false;
            }

            ModalDialog modal = FindControl("btView") as ModalDialog;
            MetaFileUpload fu = FindControl("logofile") as MetaFileUpload;
            // The preview is only configured when both the dialog and the upload control exist in
            // the skin. With no logo on record, the dialog button is hidden.
            if (modal != null && fu != null) {
                if (!string.IsNullOrEmpty(brand.Logofile))
                {
                    // Two URLs are nested: the image preview page gets the uploaded file's path,
                    // and the modal page gets the preview page's URL as its src.
                    modal.FormURL = "~/utility/modalpage.aspx?src=" + ResolveUrl("~/utility/imagepreview.aspx?src=" + ResolveUrl("/upload/" + brand.Logofile));
                }
                else
                {
                    modal.Visible = false;
                }
            }

            SiteMap.AddNode(ResourceManager.GetString(lastTitle));
            SiteMap.AddNode(ResourceManager.GetString("title_managebrands"), RedirectUrl);
            SiteMap.AddNode(ResourceManager.GetString("title_brandeditor"));

            return brand;
        }
        protected override void Update(object data)
        {
            if (editMode)
            {
                Permissions.AccessCheck(Brand.PermissionID, (int)PermissionAccess.Modify);
            }
            else
            {
                Permissions.AccessCheck(Brand.PermissionID, (int)PermissionAccess.Add);
            }

            Brands.Access((Brand)data, editMode ? ObjectAction.Update : ObjectAction.Create);
            // The c parameter carries the brand's SortId, so the management list reopens on that
            // sort after saving.
            RedirectUrl = Urls.FormatUrl("managebrands", "") + "&c=" + ((Brand)data).SortId;
        }

        
    }
}

/*
 * Describes the product content type to the portal. It gives the assembly and namespace, the code
 * "Product", the editor control, a display name and the id 1001. It also adds three admin menu
 * entries, for brands, product sort attributes and orders, and two permissions. A new
 * configuration object is built on every read of the property.
 */
using Meta.Portal;
using Meta.Portal.Channels;
using FendeVo.Configuration;

namespace FendeVo.Products
{
    public class Register : IRegister
    {
        public object RegisteConfiguration
        {
            get
            {
                ContentType ct = new FendeVo.Configuration.ContentType();

                ct.Assembly = "FendeVo.Products";
                ct.Namespace = "FendeVo.Products";

                ct.Code = "Product";

                ct.ContentMenu = new CommandItemCollection(); //菜单栏
                CommandItem item = new CommandItem();
                // Each admin page is opened with code=product in its query string.
                item.Text = "$manageBrand";
                item.Url = "~/admin/managebrands.aspx?code=product";
                ct.ContentMenu.Add(item);

                item = new CommandItem();
                item.Text = "$manageproductsort";
                item.Url = "~/admin/sortattributes.aspx?code=product";
                ct.ContentMenu.Add(item);

                item = new CommandItem();
                item.Text = "$manageorder";
                item.Url = "~/admin/manageorders.aspx?code=product";
                ct.ContentMenu.Add(item);

                // Two permissions, "manage brands" and "manage orders", with the numeric codes
                // 10000 and 10001.
                ct.Permissions = new CMSPermission[2];
                ct.Permissions[0] = new CMSPermission("管理品牌", 10000);
                ct.Permissions[1] = new CMSPermission("管理定单", 10001);

                ct.Controls = "ProductEditor.ascx";
                ct.Name = "$Product";
                ct.ID = 1001;

                return ct;
            }
        }
    }
}

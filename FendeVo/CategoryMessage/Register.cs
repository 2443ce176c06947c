/*
 * Describes the Category content type to the configuration system: where to find its class, its
 * code, display name, numeric ID, editor control and two admin menu entries that open the enum
 * manager for the category and location lists. A new descriptor is built on every read.
 */
using FendeVo.Configuration;

namespace FendeVo.CategoryMessage
{
    public class Register : IRegister
    {
        public  object RegisteConfiguration
        {
            get
            {
                ContentType type = new ContentType();
                type.Assembly = "FendeVo.CategoryMessage";
                type.Namespace = "FendeVo.CategoryMessage";
                type.Code = "Category";
                type.ContentMenu = new CommandItemCollection();
                CommandItem item = new CommandItem();
                item.Text = "$managesort";
                item.Url = "~/admin/manageenum.aspx?code=category";
                type.ContentMenu.Add(item);
                item = new CommandItem();
                item.Text = "$managelocation";
                item.Url = "~/admin/manageenum.aspx?code=location";
                type.ContentMenu.Add(item);
                type.Controls = "CategoryEditor.ascx";
                type.Name = "$Category";
                type.ID = 1004;
                return type;
            }
        }
    }
}

/*
 * Declares the advert module to the configuration system with code "advert", the admin page
 * manageads.aspx, permission 11000 (the value of Advert.PermissionID) and two menu commands. The
 * getter builds a new Module on every read.
 */
using FendeVo.Configuration;

namespace Meta.Web.Adverts
{
    public class Register : IRegister
    {
        public Register()
        {

        }

        #region IRegister 成员

        public object RegisteConfiguration
        {
            get
            {
                Module module = new Module();
                module.Code = "advert";
                module.Url = "~/admin/modules/manageads.aspx";
                module.Name = "$advert";
                module.PermissionID = 11000;

                module.Commands = new CommandItemCollection();
                CommandItem item = new CommandItem();
                item.Text = "$cmd_managead";
                item.Url = "~/admin/modules/manageads.aspx";
                module.Commands.Add(item);

                // The second command opens the enumeration editor for code sys_adtype, captioned
                // with the group label.
                item = new CommandItem();
                item.Text = "$cpt_group";
                item.Url = "~/admin/manageenum.aspx?code=sys_adtype";
                module.Commands.Add(item);

                return module;
            }
        }
        #endregion
    }

}

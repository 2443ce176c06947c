/*
 * Describes the links admin module for registration: its code, management page, name, permission
 * id and two commands, one to manage links and one to edit the link groups.
 */
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using FendeVo.Configuration;
using Meta.Web;
using System;
using Meta.Web.Common;

namespace Meta.Web.Links
{
    /// <summary>
    /// 注册
    /// </summary>
    public class Register : IRegister
    {
        #region IRegister Members

        public Object RegisteConfiguration
        {
            get
            {
                // A new Module is built on each read of the property, so changes a caller makes to
                // it are not seen by later readers.
                Module module = new Module();
                module.Code = "link";
                module.Url = "~/admin/modules/managelinks.aspx";
                module.Name = "$link";
                // This must stay equal to Hotlink.PermissionID.
                module.PermissionID = 11002;

                module.Commands = new CommandItemCollection();

                // The first command opens the same page as the module's own Url.
                CommandItem command = new CommandItem();
                command.Text = "$cmd_managelink";
                command.Url = "~/admin/modules/managelinks.aspx";
                module.Commands.Add(command);

                // The variable is reused, but a new CommandItem is created first, so the first
                // command added to the list is not overwritten.
                command = new CommandItem();
                command.Text = "$cmd_linkgroup";
                // This opens the enumeration editor for "sys_linkgroup", the same code that
                // GroupLinks reads for its groups.
                command.Url = "~/admin/manageenum.aspx?code=sys_linkgroup";
                module.Commands.Add(command);                 

                return module;
            }
        }

        #endregion            
    }
}

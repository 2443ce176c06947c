/*
 * Describes the notice module to the configuration: its code, admin page, display name and
 * permission id, plus one command pointing at the same admin page.
 */
using FendeVo.Configuration;

namespace Meta.Web.Notices
{
    public class Register : IRegister
    {
        #region IRegister Members

        public object RegisteConfiguration
        {
            get
            {
                FendeVo.Configuration.Module module = new FendeVo.Configuration.Module();
                module.Code = "Notice";
                module.Url = "~/admin/modules/managenotices.aspx";
                module.Name = "$Notice";
                // Same value as Notice.PermissionID; the two must change together for the module's
                // permission to match the checks in the notice controls.
                module.PermissionID = 11003;
                module.Commands = new CommandItemCollection();

                CommandItem command = new CommandItem();
                command.Text = "$cmd_managenotice";
                command.Url = "~/admin/modules/managenotices.aspx";
                module.Commands.Add(command);
                return module;
            }
        }

        #endregion
    }
}

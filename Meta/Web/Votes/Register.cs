/*
 * Describes the vote admin module: code, manage-page url, display-name key and permission id, plus
 * one command whose url is the same manage page.
 */
using FendeVo.Configuration;

namespace Meta.Web.Votes
{
    public class Register : IRegister 
    {

        public object RegisteConfiguration
        {
            get
            {
                // A new Module is built on every read of the property.
                Module ok = new Module();
                ok.Code = "vote";
                ok.Url = "~/admin/modules/managevotes.aspx";
                ok.Name = "$vote";
                ok.PermissionID = 11004;
                ok.Commands = new CommandItemCollection();
                CommandItem item = new CommandItem();
                item.Text = "$cmd_managevote";
                item.Url = "~/admin/modules/managevotes.aspx";
                ok.Commands.Add(item);
                return ok;
            }
        }
    }
}

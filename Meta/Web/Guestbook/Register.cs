/*
 * Describes the guestbook admin module for registration: its code, entry page, name, permission id
 * and two commands, one for the guestbook enumeration groups and one for managing entries.
 */
using FendeVo.Configuration;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Common;
using System.Web.UI.WebControls;

namespace Meta.Web.Guestbook 
{
	public class Register : FendeVo.Configuration.IRegister
	{	
		public object RegisteConfiguration
		{
			get
			{
				// A new Module and command list are built on each read, so callers never share one
				// instance.
				FendeVo.Configuration.Module module = new FendeVo.Configuration.Module();
				module.Code = "guestbook";
				module.Url = "~/admin/modules/manageaguestbook.aspx";
				module.Name = "$guestbook";
                // The links module in this program uses 11002, so each module keeps its own id.
                module.PermissionID = 11001;
				module.Commands = new CommandItemCollection();
				CommandItem command = new CommandItem();
				command.Text = "$cmd_guestbookgroup" ; 
				command.Url = "~/admin/manageenum.aspx?code=guestbook";
				module.Commands.Add(command);

				command = new CommandItem();
				command.Text = "$cmd_manageguestbook";
				command.Url = "~/admin/modules/manageguestbook.aspx";
				module.Commands.Add(command);	
				
				return module;
			}
		}
	}

}

/*
 * Builds and saves the special edit form on top of ObjectEditorControl. CreateObject loads the
 * special named by specialId when that id is 0 or more, or makes a new one with ChannelId -1, and
 * sets the return URL and trail. Update writes it as an update or a create according to the
 * editMode flag that CreateObject set.
 */
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Meta.Portal;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    public class SpecialEditor : ObjectEditorControl
    {
        /// <summary>
        /// Written only by CreateObject; if Update ran on an instance where it was never set, every
        /// save would be a create.
        /// </summary>
        private bool editMode = false;
        public SpecialEditor()
        {
            FileUrl = "skins/SpecialEditor.ascx";        
        }
        protected override object CreateObject()
        {
            Validator.Check(PermissionAccess.Read, ConsolePermissions.SpecialAdmin);
            editMode = false;
            Special special = null;

            MContext context = MContext.Current;

            int _sid = context.GetIntFromQueryString("specialId");

            if (_sid > -1)
            {
                editMode = true;
                special = SpecialManager.GetSpecial(_sid);
                if (special == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.RecordNotExist).Message);
                }
               
            }
            else 
            {
                special = new Special();
                special.ChannelId = -1;
            }
            //get the return url
            RedirectUrl = Urls.GetUrl("speciallist");

            SiteMap.AddNode(ResourceManager.GetString("title_managespecials"), Urls.GetUrl("speciallist"));

            // Existing specials show their name as the last trail node; new ones show the create
            // caption.
            if (_sid > -1)
            {
                SiteMap.AddNode(special.SpecialName);
            }
            else
            {
                SiteMap.AddNode(ResourceManager.GetString("cmd_create"));
            }

            return special;
        }

        /// <summary>
        /// Saving needs Administer rights, while opening the form only needs Read.
        /// </summary>
        protected override void Update(object data)
        {
            Validator.Check(PermissionAccess.Administer, ConsolePermissions.SpecialAdmin);
            SpecialManager.SpecialOperate((Special)data, editMode ? Operate.Update : Operate.Create);
            
        }
    }
}

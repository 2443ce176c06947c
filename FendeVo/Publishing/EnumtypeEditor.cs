/*
 * Edits an existing enumeration type or creates a new one, depending on whether the request
 * carries a code value. CreateObject picks the mode, loads or builds the EnumType the editor works
 * on, and records the mode in editMode. SaveData later reads that flag to choose Update or Create,
 * so CreateObject must have run earlier in the same request.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
    public class EnumtypeEditor : ObjectEditorControl
    {
        /// <summary>
        /// Shared between CreateObject and SaveData; false means a new record is being created.
        /// </summary>
        bool editMode = false;

        public EnumtypeEditor()
        {
            this.FileUrl = "skins/enumtypeeditor.ascx";
            this.RedirectUrl = Meta.Web.Configuration.Urls.GetUrl("enumtypelist");
        }

        protected override object CreateObject()
        {
            Validator.Check(PermissionAccess.FullAccess, ConsolePermissions.SystemConsole);
            editMode = false;

            EnumType enumType=null;

            string code = this.Context.Request["code"];

            if (!String.IsNullOrEmpty(code))
            {
                editMode = true;
                enumType = Enumerations.GetEnumType(code);

                if (enumType == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.ServerError).Message);
                }

                // The code is the key used to look up an existing type, so in edit mode its box is
                // disabled to keep it from being changed.
                TextBox txtCode = this.FindControl("code") as TextBox;

                txtCode.Enabled = false;
            }
            else
            {
                enumType = new EnumType();
            }
            SiteMap.AddNode(ResourceManager.GetString("title_" + PageHeader.CurrentPageTitle));   

            return enumType;
        }

        protected override void SaveData()
        {  
            base.SaveData();

            // Only new types are checked for a clash. If a type with the entered code already
            // exists, the user is sent to the error page with the RecordExist message.
            if (!editMode)
            {
                EnumType et = Enumerations.GetEnumType(((EnumType)DataSource).Code);
                if (et != null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.RecordExist).Message);    
                }
            }
            
            Enumerations.EnumTypeAccess(((EnumType)this.DataSource), editMode ? ObjectAction.Update : ObjectAction.Create);
        }
    }
}

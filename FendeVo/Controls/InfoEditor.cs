/*
 * Drives the editing page for a content item in two steps. CreateObject picks edit or create from
 * the query string and loads or instantiates the object, and Update saves it after the form has
 * filled it. The editMode field carries the choice from the first step to the second, so
 * CreateObject must run first. Permissions are checked in both steps.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using FendeVo;
using FendeVo.Configuration;
using Meta.Portal.Channels;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Controls
{
    public class InfoEditor : Meta.Controls.ObjectEditorControl
    {   
        private bool editMode;    		
        private string typeCode;

        /// <summary>
        /// A contentid in the query string means edit and needs Modify permission on the content's
        /// stored channel; otherwise a new object is made and needs Add on the query-string channelId.
        /// </summary>
        protected override object CreateObject()
        {
            editMode = false;
            Content data = null;
            int channelId = Meta.MContext.Current.GetIntFromQueryString("channelId");
            typeCode = Meta.MContext.Current.QueryString["t"];
            if (string.IsNullOrEmpty(typeCode))
                typeCode = "category";
            Guid contentId = Meta.MContext.Current.GetGuidFromQueryString("contentid");            

            if (contentId != Guid.Empty)
            {
                ContentType type = FendeVo.Configuration.ContentConfiguration.Current.Items[typeCode];
                editMode = true;
                data= Contents.GetContent(typeCode,contentId );
                if (data == null)
                    Meta.Web.Messages.RedirectErrorPage( new MetaException(ExceptionType.Data_NotFound).Message);
                // When editing, the stored item's channel replaces any channelId from the query
                // string for the permission check.
                channelId = data.ChannelId;
                Validator.Check(Meta.Web.Security.PermissionAccess.Modify, channelId);
            }
            else
            {
                Validator.Check(Meta.Web.Security.PermissionAccess.Add, channelId); 
                ContentType type= FendeVo.Configuration.ContentConfiguration.Current.Items[typeCode];
                Type dataType = type.Type;
                // The concrete class configured for the type code is created by reflection and
                // given a fresh ContentId.
                data = (Content)dataType.Assembly.CreateInstance(dataType.FullName);
                data.ContentId = Guid.NewGuid();
            }
            this.RedirectUrl = this.Page.Request.Url.ToString();
            return data;
        }

        protected override void Update(object data)
        {
            Content content = (Content)data;
            Channel c=ChannelManager.GetChannel (content.ChannelId);
            // Only an existing channel with no child channels is accepted as the item's category.
            if (c == null || c.Childs.Count > 0)
            {
                Meta.Web.Messages.RedirectErrorPage("必须选择正确的分类!");
            }
            // Checked again because the submitted form may have moved the item to a channel other
            // than the one checked in CreateObject.
            if (editMode)
            {
                Validator.Check(Meta.Web.Security.PermissionAccess.Modify, content.ChannelId);
            }
            else
            {
                Validator.Check(Meta.Web.Security.PermissionAccess.Add, content.ChannelId);
            }

            Contents.Access(content, editMode ? ObjectAction.Update : ObjectAction.Create);

            Meta.Web.Messages.ShowDialog("发布成功!");
        }
    }
}

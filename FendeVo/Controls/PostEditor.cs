/*
 * Editor for creating or updating a content item, using the skins/posteditor.ascx template.
 * CreateObject chooses the mode from the contentid query value. With an id, it checks modify
 * permission and loads the existing item. Without one, it checks add permission and creates the
 * configured type for the t query value (default article) with a new id. Update rejects a missing
 * channel or one with children, rechecks permission against the chosen channel, then saves;
 * editMode carries the mode from CreateObject to Update.
 */
using System;
using System.Web;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Configuration;
using Meta.Portal.Channels;
using FendeVo.Configuration;


namespace FendeVo.Controls
{
    public class PostEditor : ObjectEditorControl
    {
        public PostEditor()
        {
            base.FileUrl="skins/posteditor.ascx";
        }

        /// <summary>
        /// Set by CreateObject and read by Update, so CreateObject must run first in the same
        /// request.
        /// </summary>
        bool editMode;
        string typeCode;
        protected override object CreateObject()
        {
            editMode = false;            
            Content data = null;
            int channelId = MContext.Current.GetIntFromQueryString("channelId");
            typeCode = MContext.Current.QueryString["t"];
            if (string.IsNullOrEmpty(typeCode))
            {
                typeCode = "article";
            }
            Guid id = MContext.Current.GetGuidFromQueryString("contentid");
            if (id != Guid.Empty)
            {
                // Checked against the channelId query value; the stored item's channel id replaces
                // it below.
                Validator.Check(PermissionAccess.Modify,channelId);

                ContentType contentType = ContentConfiguration.Current.Items[typeCode];
                editMode = true;
                data = Contents.GetContent(typeCode, id);
                if (data == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.Data_NotFound).Message);
                }
                channelId = data.ChannelId;
            }
            else
            {
                Validator.Check(PermissionAccess.Add,channelId);

                ContentType contentType = ContentConfiguration.Current.Items[typeCode];
                // Creates an instance of the configured content type by its full name, from the
                // type's own assembly.
                Type type = contentType.Type;
                data = (Content)type.Assembly.CreateInstance(type.FullName);
                data.ContentId = Guid.NewGuid();
            }
            return data;
        }
        protected override void Update(object data)
        {
            Content content = (Content)data;
            Channel channel = ChannelManager.GetChannel(content.ChannelId);
            // Only leaf channels accept content.
            if (channel == null || channel.Childs.Count>0)
            {
                Messages.ShowDialog("必须选择正确的栏目!");
                return;
            }

            // Rechecked because the channel may have been changed in the editor after
            // CreateObject's check.
            if (editMode)
            {
                Validator.Check(PermissionAccess.Modify, content.ChannelId);
            }
            else
            {
                Validator.Check(PermissionAccess.Add, content.ChannelId);
            }
            Contents.Access(content, editMode ? ObjectAction.Update : ObjectAction.Create);
            Messages.ShowDialog("发布成功!");
        }

    }
}

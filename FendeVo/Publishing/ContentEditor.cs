/*
 * Edits an existing content item, or creates a new one of the type named by the code query value,
 * using a skin chosen by that code. CreateObject decides the mode from the contentid query value,
 * checks permissions and builds the breadcrumb. Update then saves with the matching action, so
 * CreateObject must run on the same instance before Update.
 */
using System;
using System.Data;
using System.Text;
using FendeVo.Configuration;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.UC;
using Meta.UC.UserProfile;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using System.Web.UI.WebControls;

namespace FendeVo.Publishing
{
    public class ContentEditor : ObjectEditorControl
    {
        /// <summary>
        /// Set by CreateObject and read by Update to choose between the update and create actions.
        /// </summary>
        private bool editMode = false;
        private string typeCode;
        private Guid contentId;

        public ContentEditor()
            : base()
        {
            typeCode = MContext.Current.QueryString["code"];
            // The code becomes part of the skin path, so characters invalid in a file name are
            // rejected; for example, code news gives skins/newseditor.ascx, and a missing code
            // gives skins/editor.ascx.
            if (typeCode != null && typeCode.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                throw new MetaException(ExceptionType.ArgumentNullError);
            FileUrl = "skins/" + typeCode + "editor.ascx";
        }
        protected override object CreateObject()
        {
            editMode = false;
            Content content = null;
            int channelId = MContext.Current.GetIntFromQueryString("channelId");
            contentId = MContext.Current.GetGuidFromQueryString("contentid");
            if (contentId != Guid.Empty)
            {
                editMode = true;
                content = Contents.GetContent(typeCode, contentId, false);
                if (content == null)
                {
                    Messages.RedirectErrorPage(new MetaException(ExceptionType.ArgumentNullError).Message);
                }
                channelId = content.ChannelId;
                // Edit permission is checked against the stored content's channel, not the
                // channelId from the query string.
                Validator.Check(PermissionAccess.Edit, channelId);
            }
            else
            {
                Validator.Check(PermissionAccess.Create);
                ContentType type = ContentConfiguration.Current.Items[typeCode];
                Type typeData = type.Type;
                // New content is created by reflection from the type configured for this code,
                // which needs a public parameterless constructor.
                content = (Content)typeData.Assembly.CreateInstance(typeData.FullName);
                // A user allowed to approve in the target channel gets the new item approved at
                // once, under their own name.
                if (Validator.Validate(PermissionAccess.Approved, channelId))
                {
                    content.State = ApproveState.Approved;
                    content.ApprovedBy = MContext.Current.UserName;
                }
                content.ContentId = Guid.NewGuid();
                content.ChannelId = channelId;
            }
            RedirectUrl = Urls.FormatUrl("contentlist", channelId, typeCode);
            if (!string.IsNullOrEmpty(typeCode))
            {
                Channel ch = ChannelManager.GetChannel(content.ChannelId);
                if (ch != null)
                    SiteMap.AddNode(ch.ChannelName, Urls.FormatUrl("contentlist", content.ChannelId, typeCode));
            }
            if (contentId != Guid.Empty)
            {
                SiteMap.AddNode(content.Subject);
                SiteMap.AddNode(ResourceManager.GetString("cmd_edit"));
            }
            else
            {
                SiteMap.AddNode(ResourceManager.GetString("cmd_create"));
            }
            return content;
        }
        protected override void Update(object data)
        {
            Content content = (Content)data;
            Contents.Access(content, editMode ? ObjectAction.Update : ObjectAction.Create);
            AttributesEditor editor = FindControl("attEditor") as AttributesEditor;
            if (editor != null)
                editor.Update(content.ContentId);
        }
    }
}

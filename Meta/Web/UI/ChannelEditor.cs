/*
 * Loads or creates one channel for the object editor. CreateObject checks access, uses "cid" to
 * choose between editing and creating under "pid", points the return URL at the channel list, and
 * fills the site map. Update saves with Update or Create according to the editMode that
 * CreateObject set, so CreateObject must run first. It then resets the cached channel tree.
 */
using Meta.Contents;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{
    /// <summary>
    /// 栏目编辑器 (key channeleditor): "cid" 编辑该栏目, 否则在 "pid" 下新建栏目
    /// </summary>
    public class ChannelEditor : ObjectEditorControl
    {
        private bool editMode;

        public ChannelEditor()
        {
            FileUrl = UIUtils.ResolveControlUrl("channeleditor.ascx");
        }

        protected override object CreateObject()
        {
            Permissions.AccessCheck(9001, AccessTypes.Visit);
            Channel channel;
            int cid = MContext.GetIntFromQueryString("cid");
            // Any cid above -1 selects edit mode, including 0.
            editMode = cid > -1;
            if (editMode)
            {
                channel = Channels.GetChannel(cid);
                if (channel == null)
                {
                    PageHelper.RedirectErrorPage(GetLang("Data not exist"));
                }
            }
            else
            {
                channel = new Channel();
                channel.ParentId = MContext.GetIntFromQueryString("pid");
            }
            RedirectUrl = Urls.GetUrl("channellist");
            // A new channel whose parent id is -1 or lower returns to the unfiltered channel list,
            // with no "?pid=" filter.
            if (channel.ParentId > -1)
            {
                RedirectUrl += "?pid=" + channel.ParentId;
            }
            SiteMap.AddNode(GetLang("Channel", " manage"), Urls.GetUrl("channellist"));
            SiteMap.AddNode(editMode ? channel.ChannelName : GetLang("New"));
            return channel;
        }

        protected override void Update(object data)
        {
            Channels.ChannelAltering((Channel)data, editMode ? ActionType.Update : ActionType.Create);
            ChannelTree.ResetTree();
        }
    }
}

/*
 * List control that binds the signed-in user's approved contents of one content type and channel,
 * with 1 and 100 as fixed paging arguments and a default SortOrder.
 */
namespace Meta.Member.Controls
{
    using System;
    using System.Collections.Generic;
    using Meta.Passport;
    using Meta.Contents;
    using Meta.Controls;
    using Meta.Data;


    public class MemberContentListControl : MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int uid = Users.CurrentUser.UserId;
            // Paging is fixed here, so ChannelId and ContentType are the only settings that change
            // what is listed.
            var set = Accessor.GetContents(ContentType,uid, this.ChannelId,ApproveState.Approved, "", 1, 100, new SortOrder());
            ItemFormatString = ResourceLoader.Replace(ItemFormatString, null);
            this.DataSource = set.List;
            this.DataBind();
        }

        /// <summary>
        /// -1 when unset in view state; the value goes straight to Accessor.GetContents.
        /// </summary>
        public int ChannelId
        {
            get
            {
                object v = ViewState["ChannelId"];
                if (v != null)
                    return (int)v;
                return -1;
            }
            set { ViewState["ChannelId"] = value; }
        }
        public string ContentType
        {
            get
            {
                object v = ViewState["ContentType"];
                if (v != null)
                    return (string)v;
                return "proto";
            }
            set { ViewState["ContentType"] = value; }
        }
    }
}

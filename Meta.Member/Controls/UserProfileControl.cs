/*
 * Member-area controls that fill templates for the signed-in user. UserProfileControl merges
 * account, group and session fields into the member record. ShopControl binds a shop only for
 * admins who own it or pass an authorization check. ContentsWrapBox builds one titled box for each
 * channel the user can view, each holding a list of that channel's approved contents.
 * CapitalControl adds nothing beyond the base view's load.
 */
namespace Meta.Member.Controls
{
    using System;
    using Meta;
    using Meta.Contents;
    using Meta.Passport;
    using Meta.Controls;

    public class UserProfileControl : MetaDataView
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The full User record is fetched by the current user's name; its group and member
            // profile are then loaded by its ids.
            User u = Users.GetUser(Users.CurrentUser.UserName);
            UserGroup g = UserGroups.GetGroup(u.GroupId);
            Member member = ProfileAccess.GetMember(u.UserId);

            // Extra keys are added to the member record for the template to use; a missing group
            // gives an empty group name instead of an error.
            member["groupname"] = g == null ? "" : g.GroupName;
            member["username"] = u.UserName;
            member["nickname"] = u.NickName;
            member["email"] = u.Email;
            member["regdate"] = u.CreationDate.ToString();
            // lastlogin is set only when the session holds a login time; otherwise the key is left
            // as the profile had it.
            if (Page.Session["logintime"] != null)
            {
                member["lastlogin"] = Page.Session["logintime"].ToString();
            }
            // The IP and its looked-up location are joined with two HTML non-breaking spaces.
            member["lastip"] = u.LastloginIP + "&nbsp;&nbsp;" + IPScaner.GetIPLocation(u.LastloginIP);
            // binding shows the stored mobile number, or the prompt text when there is none.
            if (!string.IsNullOrEmpty(member.Mob))
            {
                member["binding"] = member.Mob;
            }
            else
            {
                member["binding"] = "立即绑定手机";
            }
            member["rootpath"] = App.Root;



            this.DataSource = member;
            // Resource placeholders are replaced in the template before binding.
            FormatString = ResourceLoader.Replace(FormatString, null);
            this.DataBind();
        }
    }
}
namespace Meta.Member.Controls
{
    using System;
    using Meta;
    using Meta.Controls;
    using Meta.Contents;
    using Meta.Passport;

    public class CapitalControl : MetaDataView
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

        }
    }
}
namespace Meta.Member.Controls
{
    using System;
    using System.Collections.Generic;
    using Meta;
    using Meta.Controls;
    using Meta.Contents;
    using Meta.Passport;

    public class ShopControl : MetaDataView
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Non-admins are sent back in history; the shop is then looked up with AdminId as its
            // content id.
            if (!Authentication.IsAdmin)
            {
                PageHelper.GoHistory();
            }
            int id = Authentication.AdminId;
            Shop shop = Accessor.GetContent("shop", id) as Shop;
            // The shop must also belong to the current user, or Authorize.Validate must grant shop
            // rights on this id.
            if (shop.UserId != Users.CurrentUser.UserId && !Authorize.Validate("shop", id))
            {
                PageHelper.GoHistory();
            }

            this.DataSource = shop;
            FormatString = ResourceLoader.Replace(FormatString, null);
            this.DataBind();
        }
    }
}
namespace Meta.Member.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using Meta;
    using Meta.Contents;
    using Meta.Controls;
    using Meta.Passport;

    /// <summary>
    /// The tag's inner markup becomes FormatString, which serves as each list's item template; it
    /// is not parsed into child controls.
    /// </summary>
    [ParseChildren(true, "FormatString")]
    [PersistChildren(false)]
    public class ContentsWrapBox : System.Web.UI.WebControls.WebControl
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With GroupIds set, for example "1,3", a user in group 2 gets a hidden control and no
            // queries run; an empty GroupIds shows the control to everyone.
            if (!string.IsNullOrEmpty(GroupIds))
            {
                if (!StringHelper.InArray(Users.CurrentUser.GroupId.ToString(), GroupIds.Split(','), true))
                {
                    this.Visible = false;
                    return;
                }
            }
            int current = Users.CurrentUser.UserId;
            List<Channel> cs = App.GetMyView(ChannelId);
            foreach (var c in cs)
            {
                // Channels whose content type code differs from ContentType are skipped, so only
                // matching channels yield a box.
                if (c.ContentTypeCode != ContentType)
                {
                    continue;
                }
                WrapBox box = new WrapBox();
                box.ImageUrl = c.ImageUrl;
                box.Title = c.ChannelName;
                // Each box gets its own list holding the first PageSize approved contents of that
                // channel, 10 by default.
                MetaDataList list = new MetaDataList();
                list.ItemFormatString = this.FormatString;
                var cnts = Accessor.GetContents(ContentType, c.ChannelId, Meta.Data.ApproveState.Approved, 1, PageSize);
                list.DataSource = cnts.List;
                list.DataBind();
                box.Controls.Add(list);
                this.Controls.Add(box);
            }
        }

        /// <summary>
        /// Both tag methods are empty, so no outer element is written and only the child boxes
        /// render.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public string FormatString
        {
            get
            {
                object obj2 = this.ViewState["FormatString"];
                if (obj2 != null)
                {
                    return (string)obj2;
                }
                return "";
            }
            set { this.ViewState["FormatString"] = value; }
        }
        /// <summary>
        /// Channel id handed to App.GetMyView; -1 when unset.
        /// </summary>
        public int ChannelId
        {
            get
            {
                object obj2 = this.ViewState["ChannelId"];
                if (obj2 != null)
                {
                    return (int)obj2;
                }
                return -1;
            }
            set { this.ViewState["ChannelId"] = value; }
        }
        public string GroupIds
        {
            get
            {
                object obj2 = this.ViewState["GroupIds"];
                if (obj2 != null)
                {
                    return (string)obj2;
                }
                return "";
            }
            set { this.ViewState["GroupIds"] = value; }
        }
        public string ContentType
        {
            get
            {
                object obj2 = this.ViewState["ContentType"];
                if (obj2 != null)
                {
                    return (string)obj2;
                }
                return "proto";
            }
            set { this.ViewState["ContentType"] = value; }
        }
        public int PageSize
        {
            get
            {
                object obj2 = this.ViewState["PageSize"];
                if (obj2 != null)
                {
                    return (int)obj2;
                }
                return 10;
            }
            set { this.ViewState["PageSize"] = value; }
        }
    }
}

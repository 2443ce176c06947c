/*
 * Supplies the per-row context menu for a grid of content items and carries out the chosen action
 * on postback. ItemArguments packs each row's content id, channel id and content type, and
 * RaisePostBack receives them back as args together with the flag of the clicked item.
 * RenderContents emits different item groups depending on the "s" query value read in OnLoad.
 * Recommendation items use flags built as "50" plus a dictionary id, and CanRecommend rechecks on
 * postback the same permission that disabled the link at render time.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using Meta.Passport;
using Meta.Contents;
using Meta.Data;
namespace Meta.Web.UI
{
    public class ContentListMenu : GridViewContextMenu
    {
        /// <summary>
        /// Value of the "s" query parameter; a negative value selects the recommend, state and sort
        /// menu group, and anything else selects the approve and deny group.
        /// </summary>
        private int state;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            state = MContext.GetIntFromQueryString("s");
        }

        /// <summary>
        /// The array order is a contract with RaisePostBack and the helpers: index 0 is the content
        /// id, parsed as a Guid; index 1 is the channel id; index 2 is the content type, passed to
        /// every Accessor call.
        /// </summary>
        protected override string[] ItemArguments(object dataItem)
        {
            Meta.Contents.Content content = dataItem as Meta.Contents.Content;
            return new string[] { content.ContentId.ToString(), content.ChannelId.ToString(),content.ContentType };
        }

        protected override void RaisePostBack(int flag, string[] args)
        {
            switch (flag)
            {
                case 1:
                    // The edit URL is formatted from the channel id, and the content id is
                    // appended as gid.
                    MContext.Redirect(Urls.FormatUrl("contentedit", args[1]) + "&gid=" + args[0]);
                    break;
                case 2:
                    Delete(args);
                    OnDataChanged();
                    break;
                case 3:
                    MContext.Redirect(Urls.FormatUrl("relate", args[0])+"&t="+args[2]);
                    break;
                case 4:
                    // Every '&' in the current path and query becomes '^', so the return URL stays
                    // inside the single ret parameter and is not split into extra query
                    // parameters.
                    MContext.Redirect(Urls.GetUrl("commentlist") + "?gid=" + args[0] +
                        "&ret=" + Page.Request.Url.PathAndQuery.Replace("&","^") );
                    break;
                case 5:
                    Allow(args);
                    OnDataChanged();
                    break;
                case 6:
                    Deny(args);
                    OnDataChanged();
                    break;
                case 7:
                    State(args);
                    OnDataChanged();
                    break;
                case 8:
                    Stick(args);
                    OnDataChanged();
                    break;
                case 9:
                    // Opens a 400 by 300 popup in the top window through a startup script
                    // registered under the key "state"; the state change itself happens on that
                    // page.
                    string script_sm = "<script>top.showPopWin('" + ResolveUrl(Urls.FormatUrl("stateset", args[0], args[2])) + "',400,300,null)</script>";
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "state", script_sm);
                    OnDataChanged();
                    break;
                default:
                    // Flags 10 through 50 reach this branch only to refresh the data.
                    if (flag > 50)
                    {
                        // Drops the "50" prefix added in RenderContents, so dictionary id 7 gives
                        // flag 507 and "7", id 12 gives 5012 and "12", and the clear item's 500
                        // gives "0".
                        string flagstr = flag.ToString().Substring(2);
                        Guid gid = new Guid(args[0]);
                        if (!CanRecommend(flagstr))
                        {
                            DivDialog.ShowDialog(Page, "没权限推荐");
                        }
                        else if (flagstr=="0")
                        {
                            // Flag "0" blanks the whole recommends property instead of appending
                            // to it.
                            Accessor.PropertiesUpdate(args[2], gid, "recommends", "");
                        }
                        else
                        {
                            Accessor.AppedRecommends(args[2], gid, new string[] { flagstr });
                        }
                    }
                    OnDataChanged();
                    break;
            }
        }

        /// <summary>
        /// Both the recommendation dictionary code and the menu group are chosen from the query
        /// string, so the rendered items match what CanRecommend validates on postback.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            int cid = MContext.GetIntFromQueryString("c");
            Channel channel = Channels.GetChannel(cid);
            string code = "recom";
            if (channel != null && !string.IsNullOrEmpty(channel.GetRemType))
            {
                code = channel.GetRemType;
            }
            writer.Write("<div>");
            CreateMenuItem("编辑",1).RenderControl(writer);
            CreateMenuItem("删除",2).RenderControl(writer);
            CreateMenuItem("设置关联",3).RenderControl(writer);
            CreateMenuItem("查看评论",4).RenderControl(writer);
            writer.Write("</div>");
            // Only this branch renders flags 7, 8, 9 and the recommendation flags; the else branch
            // renders only 5 and 6.
            if (state < 0)
            {
                writer.Write("<hr/>");
                writer.Write("<div>");
                var list = Dictionarys.GetDDEnums(code);
                EnumType dct = Dictionarys.GetDDType(code);
                // The clear item is shown only if the user holds the permission for every
                // dictionary entry, the same rule CanRecommend applies to flag "0".
                bool enableClear = true;
                foreach (var item in list)
                {
                    System.Web.UI.WebControls.HyperLink link =
                        CreateMenuItem(item.Code, TypeParse.ToInt("50" + item.Id));
                    // Recommendation permissions are keyed by the dictionary type id offset by
                    // 20000, with the entry id as the second argument.
                    if (!Meta.Passport.Permissions.Validate(dct.ID + 20000, item.Id))
                    {
                        link.Enabled = false;
                        enableClear = false;
                    }
                    link.RenderControl(writer);
                }
                if (enableClear)
                {
                    CreateMenuItem("清除推荐", 500).RenderControl(writer);
                }
                CreateMenuItem("状态管理",9).RenderControl(writer);
                writer.Write("</div>");
                writer.Write("<hr/>");
                writer.Write("<div>");
                CreateMenuItem("设为未审核", 7).RenderControl(writer);
                CreateMenuItem("设置特别排序", 8).RenderControl(writer);
                writer.Write("</div>");
            }
            else
            {
                writer.Write("<hr/>");
                writer.Write("<div>");
                CreateMenuItem("审核通过",5).RenderControl(writer);
                CreateMenuItem("审核拒绝", 6).RenderControl(writer);
                writer.Write("</div>");
            }
        }

        /// <summary>
        /// A specific entry needs only its own permission. Clearing needs the permission for every
        /// entry in the channel's dictionary, or "recom" when the channel has no type, and an empty
        /// dictionary allows it.
        /// </summary>
        private bool CanRecommend(string flagstr)
        {
            Channel channel = Channels.GetChannel(MContext.GetIntFromQueryString("c"));
            string code = (channel != null && !string.IsNullOrEmpty(channel.GetRemType)) ? channel.GetRemType : "recom";
            EnumType dct = Dictionarys.GetDDType(code);
            if (flagstr != "0")
                return Meta.Passport.Permissions.Validate(dct.ID + 20000, TypeParse.ToInt(flagstr));
            foreach (var item in Dictionarys.GetDDEnums(code))
            {
                if (!Meta.Passport.Permissions.Validate(dct.ID + 20000, item.Id))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Needs Manage rights on the content's channel; without them it returns silently. It sets
        /// State to 1 and records the current user's nickname as ApprovedBy.
        /// </summary>
        private void State(string[] args)
        {
            Guid gid = new Guid(args[0]);
            Meta.Contents.Content c = Accessor.GetContent(args[2],gid);
            if (!Permissions.Validate(c.ChannelId, (int)Accesstypes.Manage))
                return;
            Accessor.PropertiesUpdate(args[2], gid,new string[]{"State" ,"ApprovedBy"}, new object[]{ 1, Users.CurrentUser.NickName });
            // Copies the approver onto the loaded object, which was read before the update and is
            // then passed to DeletePage.
            c.ApprovedBy = Users.CurrentUser.NickName;
            // The generated page is deleted only when the site config's AspxPage setting is false.
            if (!SiteConfig.GetConfig().AspxPage)
            {
                Accessor.DeletePage(c);
            }
        }
       
        private void Stick(string[] args)
        {
            Guid gid = new Guid(args[0]);
            Meta.Contents.Content c = Accessor.GetContent(args[2], gid);
            // Toggles SortOrder: 0 becomes 1, and any other value, not just 1, becomes 0.
            if (Permissions.Validate(c.ChannelId, (int)Accesstypes.Manage))
                Meta.Contents.Accessor.PropertiesUpdate(args[2], gid, new string[] { "SortOrder" }, new object[] { c.SortOrder == 0 ? 1 : 0 });
        }

        /// <summary>
        /// Sets State to 3, deletes the generated page regardless of the AspxPage setting, and
        /// rejects any pending approval flow for the content.
        /// </summary>
        private void Deny(string[] args)
        {
            Guid gid = new Guid(args[0]);
            Meta.Contents.Content c = Accessor.GetContent(args[2], gid);
            if (!Permissions.Validate(c.ChannelId, (int)Accesstypes.Manage))
                return;
            Accessor.PropertiesUpdate(args[2], gid, new string[] { "State", "ApprovedBy" }, new object[] { 3, Users.CurrentUser.NickName });
            Meta.Contents.Accessor.DeletePage(c);
            AppflowInstance appflow = Approvals.GetAppflowInstance(gid);
            if (appflow != null)
            {
                appflow.Approve(false);
            }
        }

        /// <summary>
        /// Sets State to 2 and approves any pending approval flow. Unlike the other state changes,
        /// it deletes no page.
        /// </summary>
        private void Allow(string[] args)
        {
            Guid gid = new Guid(args[0]);
            Meta.Contents.Content c = Accessor.GetContent(args[2], gid);
            if (!Permissions.Validate(c.ChannelId, (int)Accesstypes.Manage))
                return;
            Accessor.PropertiesUpdate(args[2], gid, new string[] { "State", "ApprovedBy" }, new object[] { 2, Users.CurrentUser.NickName });
            AppflowInstance appflow = Approvals.GetAppflowInstance(gid);
            if (appflow != null)
            {
                appflow.Approve(true);
            }
        }

        private void Delete(string[] args)
        {
            Guid gid = new Guid(args[0]);
            Meta.Contents.Content c = Accessor.GetContent(args[2],gid);
            // Allowed for users with the delete operation on the channel, or for the content's own
            // author. Otherwise a dialog naming the subject is shown and nothing is deleted.
            if (Validator.Validate(c.ChannelId, Operations.Delete)|| 
                c.UserId == Users.CurrentUser.UserId)
            {
                Accessor.Access(c, ActionType.Delete);
                // The approval flow is looked up by the loaded content's ContentId, while the
                // other helpers use the Guid parsed from args[0].
                AppflowInstance appflow = Approvals.GetAppflowInstance(c.ContentId);
                if (appflow != null)
                {
                    appflow.Approve(false);
                }
            }
            else
            {
                DivDialog.ShowDialog(Page, "没权限删除:"+c.Subject );
            }
        }
    }
}

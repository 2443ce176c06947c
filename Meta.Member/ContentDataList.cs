/*
 * Member page that lists the published contents of one channel. The channel id comes from the c
 * query value. The hidden config field holds URL-style settings whose group entry limits which
 * user groups see the list. Pressing search redirects back here with the chosen c value, so
 * listing always happens in OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta.Passport;
using Meta.Controls;
using Meta.Data;
using Meta.Contents;

namespace Meta.Member
{
    public class ContentDataList : FormPage
    {
        protected MetaDataList list;
        protected Pagination topage;
        protected Meta.Web.UI.ChannelLinkageList cns;
        protected HiddenField config;
        protected Button search;
        protected Label msg;

        UrlParams up;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            up = new UrlParams(config.Value);
            User user = Users.CurrentUser;

            int cid = MContext.GetIntFromQueryString("c");
            cns.Value = cid;
            search.Click += new EventHandler(search_Click);
            // Both the app group check and permission value 1 on the channel must pass; otherwise
            // the list stays empty.
            if (AppConfig.InAppGroupIds(up["group"], user.GroupId) && Permissions.Validate(cid, 1))
            {
                Channel channel = Channels.GetChannel(cid);
                if (channel != null)
                {
                    ObjectSet os = Accessor.GetContents(channel.ContentTypeCode, cid, ApproveState.Publish, topage.PageIndex, topage.PageSize);

                    topage.TotalData = os.TotalCount;

                    list.DataSource = os.List;
                    list.DataBind();
                }
            }

        }

        void search_Click(object sender, EventArgs e)
        {
            object val = null;
            try
            {
                // Reading the selection can throw; the error is logged and val stays null.
                val = cns.Value;
            }
            catch (Exception ex)
            {
                Meta.Diagnostics.Log.WriteErrorX(ex.ToString());
            }
            int cid = TypeParse.ToInt(val);
            // Only a non-negative id redirects; anything else shows the choose-a-category message.
            if (cid > -1)
            {
                MContext.Redirect(Request.Path + "?c=" + cid);
            }
            else
            {
                msg.Text = "请选择分类！";
            }
        }
    }
}

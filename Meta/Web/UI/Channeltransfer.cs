/*
 * A popup control that moves a channel under a new parent channel. OnInit checks the permission
 * and loads the channel from the "id" query value; without permission it writes a message with a
 * link that calls parent.hidePopWin and ends the response. Clicking ok validates the chosen
 * target, saves the new ParentId, refreshes the channel's contents through its content plugin, and
 * finally writes a script that reloads the parent page.
 */
using System;
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;

namespace Meta.Web.UI
{   
    public class ChannelTransfer : BaseTemplateControl
    {
        Button ok;
        NavigateDropDownList channels;
        Meta.Contents.Channel cn;
        public ChannelTransfer()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("channeltransfer.ascx");  
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The check runs in OnInit, so a refused request ends before any child control work is
            // done.
            if (Permissions.Validate(9001, 1))
            {
                this.channels = this.FindControl("channels") as NavigateDropDownList;
                int channelid = MContext.GetIntFromQueryString("id");
                this.cn = Channels.GetChannel(channelid);
            }
            else
            {
                this.Page.Response.Write("<span style='color:red;padding:10px;'>"
                + this.GetLang("You do not have permission to operate")
                + "</span><a href='javascript:parent.hidePopWin(false);'>"+this.GetLang("Back")+"</a>");
                this.Page.Response.End();
            }
        }
        protected override void AttachChildControls()
        {
            this.ok = this.FindControl("ok") as Button;
            this.ok.Click += new EventHandler(ok_Click);
        }
       

        void ok_Click(object sender, EventArgs e)
        {
            // A move onto the channel itself or onto its current parent does nothing; cn is null
            // when the id does not resolve to a channel.
            if (this.cn != null
                && this.channels.SelectedId != this.cn.ChannelId
                && this.channels.SelectedId != this.cn.ParentId)
            {
                Channel pchannel = Channels.GetChannel(this.channels.SelectedId);
                // A target that resolves to no channel is still accepted; otherwise the move is
                // skipped when Channels.IsChild returns true for the target and this channel's id.
                if (pchannel == null || !Channels.IsChild(pchannel, this.cn.ChannelId))
                {
                    this.cn.ParentId = this.channels.SelectedId;
                    Channels.ChannelAltering(this.cn, ActionType.Update);

                    // The contents are refreshed only when the channel's ContentType maps to a
                    // configured plugin.
                    PluginItem pi = ContentConfig.GetConfig().Get(this.cn.ContentType);
                    if (pi != null)
                    {
                        Accessor.SetContents(pi.Code, this.cn.ChannelId, 1);
                    }
                }
            }
            // The reload script is written in every case, including when no move was made.
            this.Page.Response.Write("<script>parent.bodyreload();</script>");
        }
    }
}

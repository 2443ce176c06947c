/*
 * Hosts a skin for editing the role permissions of the channel named by the "channelid" query
 * value, after a write-access check for member administration. If the channel exists, it wires the
 * OK and Cancel buttons, adds two breadcrumb nodes and data-binds. Both buttons send the user back
 * to the channel list, and OK first saves the "plist" permission list.
 */
using System;
using System.Text;
using Meta.Web.Controls;
using Meta.Controls;

using System.Web.UI.WebControls;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.UC;
using Meta.Web.Configuration;

namespace FendeVo.Publishing
{
    public class ChannelPermissions : BaseTemplateControl
    {
        public ChannelPermissions()
        {
            FileUrl = "skins/channelpermissions.ascx";

        }

        protected override void AttachChildControls()
        {
            Validator.Check(Meta.Web.Security.PermissionAccess.Write, Meta.UC.Validator.MemberAdmin);
            int channelId = MContext.Current.GetIntFromQueryString("channelid");
            Channel c = ChannelManager.GetChannel(channelId);
            // An unknown channel returns here, so the buttons get no handlers and the page gets no
            // breadcrumb or data binding.
            if (c == null)
            {
                return;
            }
            Button ok = FindControl("ok") as Button;
            Button cancel = FindControl("cancel") as Button;
            ok.Click += new EventHandler(ok_Click);
            cancel.Click += new EventHandler(cancel_Click);
            
            SiteMap.AddNode(MContext.GetString("title_managechannels"), Urls.GetUrl("channellist"));
            SiteMap.AddNode(Meta.Web.MContext.GetString("title_rolepermissions"));
            DataBind();
        }


        private void cancel_Click(object sender, EventArgs e)
        {
            string url = Urls.GetUrl("channellist");
            int parentid = Meta.Web.MContext.Current.GetIntFromQueryString("parentid");
            // Only a parentid above -1 is carried back, so the list reopens at the same level; for
            // example, parentid=5 gives the channel list URL plus "?parentid=5".
            if (parentid > -1)
            {
                url += "?parentid=" + parentid;
            }
            Context.Response.Redirect(url);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            PermissionList pl = FindControl("plist") as PermissionList;
            // Saving must come before the redirect, because Response.Redirect with one argument
            // ends the response and nothing after it runs.
            pl.Save();
            string url = Urls.GetUrl("channellist");
            int parentid = Meta.Web.MContext.Current.GetIntFromQueryString("parentid");
            if (parentid > -1)
            {
                url += "?parentid=" + parentid;
            }
            Context.Response.Redirect(url);
        }
    }
}

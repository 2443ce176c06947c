/*
 * Turns a search form into a query string and redirects to ReturnUrl with it. The form has a
 * keyword box, a brand list, a channel list and two drop-downs named min and max.
 * AttachChildControls wires the button's Click before postback events are raised, and search_Click
 * then reads all five child controls by ID.
 */
using System;

using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
    public class Advanced : BaseTemplateControl
    {
        /// <summary>
        /// Kept in ViewState so the target survives postbacks. When unset it is empty, and the
        /// redirect becomes a bare "?..." relative to the current page.
        /// </summary>
        public string ReturnUrl
        {
            get {
                object o = ViewState["ReturnUrl"];
                if(o!=null) return (string)o;
                return "";
            }
            set {
                ViewState["ReturnUrl"] = value;
            }
        }

        protected override void AttachChildControls()
        {
            Button search = this.FindControl("search") as Button;
            search.Click += new EventHandler(search_Click);
        }

        void search_Click(object sender, EventArgs e)
        {
            TextBox key = this.FindControl("txtkey") as TextBox;
            BrandDropDownList brand = this.FindControl("brands") as BrandDropDownList;
            ChannelLinkageList channel = this.FindControl("channelList") as ChannelLinkageList;
            DropDownList min = this.FindControl("min") as DropDownList;
            DropDownList max = this.FindControl("max") as DropDownList;
            List<string> queryParts = new List<string>();
            // Only w, bi and ci are optional; m and a are always sent, even when empty. For
            // example, keyword "tv", brand 3, channel -1, min "0" and max "500" give
            // "?w=tv&bi=3&m=0&a=500".
            if (key.Text != "") queryParts.Add("w=" + key.Text);
            if (brand.SelectedId > -1) queryParts.Add("bi=" + brand.SelectedId);
            if ((int)channel.Value > -1) queryParts.Add("ci=" + channel.Value.ToString());
            queryParts.Add("m=" + min.SelectedValue + "&a=" + max.SelectedValue);
            Page.Response.Redirect(ReturnUrl + "?" + string.Join("&",queryParts.ToArray()));
        }
    }
}

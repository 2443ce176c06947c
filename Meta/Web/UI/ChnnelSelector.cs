/*
 * Lets an administrator pick a leaf channel and send its id back to the top window. OnLoad runs
 * the admin check and wires the OK button. The click handler accepts only a channel that exists
 * and has no children, and reports anything else in the info literal.
 */
using System;
using System.Text;
using Meta.Controls;
using Meta.Contents;
using Meta.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Meta.Web.UI
{
    public class ChnnelSelector : FormPage
    {
        protected NavigateDropDownList selector;
        protected Button ok;
        protected Literal info;

        protected override void OnLoad(EventArgs e)
        {
            Validator.AdminCheck();
            base.OnLoad(e);
            this.ok.Click += new EventHandler(ok_Click);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            int cid = selector.SelectedId;
            Channel c = Channels.GetChannel(cid);

            if (c != null)
            {
                if (c.Childs.Count > 0)
                {
                    this.info.Text = ResourceLoader.GetString("please select a"," child", " channel");
                }
                else
                {
                    // The c query value is JavaScript-encoded so its characters stay inside the
                    // quoted argument; cid is an int and is written as is.
                    this.Page.Response.Write("<script>top.popback('" + System.Web.HttpUtility.JavaScriptStringEncode(MContext.GetQueryString("c")) + "','" + cid + "');</script>");
                }
            }
            else
            {
                this.info.Text = ResourceLoader.GetString("data not exist");
            }
        }
    }
}

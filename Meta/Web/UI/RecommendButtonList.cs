/*
 * A panel of link buttons, one for each dictionary enum item, that records which item was clicked
 * and raises the click again as its own Click event. The buttons are built in OnInit on every
 * request that is not a callback, so they exist in time for postback events. Each button's click
 * goes through OnClick, which stores that button's argument in CommandArgument before raising
 * Click.
 */
using System;
using System.Web.UI.WebControls;
using System.Web;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
namespace Meta.Web.UI
{
    public class RecommendButtonList : Panel
    {
        public event EventHandler Click;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!Page.IsCallback)
            {
                // A channel named by the c query value, when the value is positive and the channel
                // is found, replaces TypeCode with its GetRemType if that is not empty.
                int cid = MContext.GetIntFromQueryString("c");
                Channel channel = cid > 0 ? Channels.GetChannel(cid) : null;
                string code = this.TypeCode;
                if (channel != null && !string.IsNullOrEmpty(channel.GetRemType))
                {
                    code = channel.GetRemType;
                }
                var list = Dictionarys.GetDDEnums(code);
                EnumType dct = Dictionarys.GetDDType(code);
                bool enableClear = true;
                foreach (var item in list)
                {
                    LinkButton lb = new LinkButton();
                    lb.Text = item.Code;
                    lb.CommandArgument = item.Id.ToString();
                    // Permission is checked for each item against the type id offset by 20000; a
                    // button the user may not use is disabled, and the clear button is then left
                    // out.
                    if (Meta.Passport.Permissions.Validate(dct.ID + 20000, item.Id))
                    {
                        lb.Click += new EventHandler(OnClick);
                    }
                    else
                    {
                        lb.Enabled = false;
                        enableClear = false;
                    }
                    Controls.Add(lb);
                }
                if (enableClear)
                {
                    // The clear button posts an empty argument, so handlers see CommandArgument as
                    // empty.
                    LinkButton lb = new LinkButton();
                    lb.Text = "清除推荐";
                    lb.CommandArgument = "";
                    lb.Click += new EventHandler(OnClick);
                    Controls.Add(lb);
                }
            }
        }

        public string TypeCode
        {
            get
            {
                object t = ViewState["TypeCode"];
                if (t != null) return (string)t;
                return "";
            }
            set
            {
                ViewState["TypeCode"] = value;
            }
        }

        public string CommandArgument
        {
            get
            {
                object t = ViewState["CommandArgument"];
                if (t != null) return (string)t;
                return "";
            }
            set
            {
                ViewState["CommandArgument"] = value;
            }
        }



        protected void OnClick(object sender, EventArgs e)
        {
            // Kept in ViewState so that handlers can read the chosen item id, or an empty value
            // for the clear button, after the event.
            this.CommandArgument = (sender as LinkButton).CommandArgument;
            if (Click != null)
                Click(this, e);
        }

    }
}

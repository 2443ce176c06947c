/*
 * Renders a list as a navigation tab strip: a div wrapping a ul of li and a pairs, with one li
 * marked by an active CSS class. Each ListItem's Text is the tab caption, and its Value is a URL
 * pattern filled at run time from the current query string values, in their order. ActiveCss,
 * ActiveItem and UlCss live in view state and have defaults when unset. RenderBeginTag,
 * RenderContents and RenderEndTag together produce the nested markup.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;

using System.Web.UI.WebControls;
using System.Web.UI;


namespace Meta.UC.Controls
{
    [ToolboxData("<{0}:Tabs runat=\"server\">"
                + "<asp:ListItem value='0'>项目1</asp:ListItem>"
                + "<asp:ListItem value='0'>项目2</asp:ListItem>"
                + "</{0}:Tabs>")]
	public class Tabs: BulletedList
    {
        public string ActiveCss
        {
            get {
                object o = this.ViewState["ActiveCss"];
                if (o != null) return (string)o;
                // Default class for the active tab when none has been set.
                return "active";
            }
            set {
                this.ViewState["ActiveCss"] = value;
            }
        }

        public string ActiveItem
        {
            get
            {
                object o = this.ViewState["ActiveItem"];
                if (o != null) return (string)o;
                // With nothing stored, the first item's caption is active; with no items the
                // result is empty, which matches only an item with an empty caption.
                if (this.Items.Count > 0) return this.Items[0].Text;
                else return "";
            }
            set
            {
                this.ViewState["ActiveItem"] = value;
            }
        }

        public string UlCss
        {
            get
            {
                object o = this.ViewState["UlCss"];
                if (o != null) return (string)o;
                return "tabs";
            }
            set
            {
                this.ViewState["UlCss"] = value;
            }
        }

        /// <summary>
        /// The outer tag is a div, so the ul written in RenderBeginTag sits inside it.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        public override void  RenderBeginTag(HtmlTextWriter writer)
        {
            base.RenderBeginTag(writer);

            // The ul opens after the div's begin tag; RenderEndTag closes them in the reverse
            // order.
            writer.Write("<ul class='"+this.UlCss+"'>");
        }

        public override void  RenderEndTag(HtmlTextWriter writer)
        {
            writer.Write("</ul>");
            base.RenderEndTag(writer);
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            string linkValue;
            foreach (ListItem item in this.Items)
            {


                // In design mode this resolved caption is the link; at run time it is replaced
                // below.
                linkValue = this.ResolveUrl(item.Text);
                if (!this.DesignMode)
                {
                    System.Collections.Specialized.NameValueCollection para = Meta.MContext.Current.QueryString;

                    // Query values are copied by position into an array used as format arguments,
                    // so {0} takes the first query value, {1} the second, and so on.
                    String[] p = new String[para.Count];
                    for (int i = 0; i < para.Count; i++)
                    {
                        p[i] = para[i];
                    }

                    // A Value with a dot is a literal path pattern filled by string.Format, e.g.
                    // "view.aspx?id={0}" with id=7 as the only query value gives "view.aspx?id=7";
                    // a placeholder past the number of query values makes string.Format throw a
                    // FormatException. Any other Value is passed to Urls.FormatUrl.
                    if (item.Value.IndexOf(".") > -1)
                    {
                        linkValue = this.ResolveUrl(
                            string.Format(item.Value, p));
                    }
                    else
                    {
                        linkValue = this.ResolveUrl(
                            Urls.FormatUrl(item.Value, p));
                    }
                }
                // The URL is attribute-encoded before going into href; the caption is written as
                // it is.
                linkValue = System.Web.HttpUtility.HtmlAttributeEncode(linkValue);
                // The active tab is matched by caption, ignoring case, so an ActiveItem of "home"
                // marks a tab captioned "Home".
                if (this.ActiveItem.ToLower() == item.Text.ToLower())
                {
                    writer.Write("<li class='"+this.ActiveCss+"'>" +
                    "<a href=\"" + linkValue + "\">"+item.Text + "</a></li>");
                }
                else
                {
                    writer.Write("<li><a href=\"" + linkValue + "\">" + item.Text + "</a></li>");
                }
            }
        }
	}
}

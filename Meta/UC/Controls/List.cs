/*
 * Renders a bulleted list as plain links. Each item's Value is a URL pattern filled with the
 * current request's query-string values, and its Text serves as both the design-time URL and the
 * resource key for the caption. Outside the designer, the values are applied by position: {0}
 * receives the first query-string value, {1} the second, and so on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

using System.Web.UI.WebControls;
using System.Web.UI;


namespace Meta.UC.Controls
{
    [ToolboxData("<{0}:List runat=\"server\">"
                + "<asp:ListItem value='0'>项目1</asp:ListItem>"
                + "<asp:ListItem value='0'>项目2</asp:ListItem>"
                + "</{0}:List>")]
	public class List: System.Web.UI.WebControls.BulletedList
    {
        protected override void RenderContents(HtmlTextWriter writer)
        {
            string linkValue;
            foreach (ListItem item in this.Items)
            {

                // In the designer this resolved Text is the link, because no request query string
                // exists there.
                linkValue = this.ResolveUrl(item.Text);
                if (!this.DesignMode)
                {
                    System.Collections.Specialized.NameValueCollection para = Meta.MContext.Current.QueryString;

                    // Values are copied in query-string order and their names are dropped. For
                    // example, with ?a=5&b=x the pattern "item.aspx?id={0}" becomes
                    // item.aspx?id=5.
                    String[] p = new String[para.Count];
                    for (int i = 0; i < para.Count; i++)
                    {
                        p[i] = para[i];
                    }

                    // A dot in the Value marks a literal path with placeholders, which is
                    // formatted directly. Otherwise the Value goes to Urls.FormatUrl with the same
                    // values.
                    if (item.Value.IndexOf(".") > -1)
                    {
                        linkValue = this.ResolveUrl(
                            string.Format(item.Value, p));
                    }
                    else
                    {
                        linkValue = this.ResolveUrl(
                            Meta.Urls.FormatUrl(item.Value, p));
                    }
                }
                // The caption comes from the resource manager, keyed by the item's Text, while the
                // href is attribute-encoded.
                string text = Web.ResourceManager.GetString(item.Text);
                writer.Write("<li><a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(linkValue) + "\">"
                    + "<span style='cursor:hand;'>"
                    + text +"</span>"
                    + "</a></li>");
            }
        }
	}
}

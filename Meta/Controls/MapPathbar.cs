/*
 * A breadcrumb bar built on BulletedList. It renders as a div holding an optional image and a
 * span. The span holds a leading Text, then one anchor per item, joined by Separator. Callers fill
 * Items with Add, using the item Value as the URL, and may fill {n} placeholders in all item texts
 * at once with Format. RenderContents replaces the list markup, so no ul or li elements are
 * written. Text, ImageUrl and Separator live in ViewState and survive postbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Web.UI.Design;

namespace Meta.Controls
{
    [ToolboxBitmap(typeof(MapPathbar), "Resource.Control.bmp")]
    [ToolboxData("<{0}:MapPathbar runat=server></{0}:MapPathbar>")]
    public class MapPathbar : System.Web.UI.WebControls.BulletedList
    {
        #region Initialize

        /// <summary>
        /// Changes the outer tag from the list tag to a div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        #endregion

        #region Method

        public void Add(string text, string url)
        {
            this.Items.Add(new ListItem(text, url));
        }

        public void Add(string text)
        {
            this.Items.Add(new ListItem(text, ""));
        }

        /// <summary>
        /// Every item's text is used as a format string. For example, "Edit {0}" with "News"
        /// becomes "Edit News". A text with a stray brace makes string.Format throw
        /// FormatException.
        /// </summary>
        public void Format(params string[] arg)
        {
            foreach (ListItem li in this.Items)
            {
                li.Text = string.Format(li.Text, arg);
            }
        }

        private string GetHtmlText()
        {
            List<string> lst = new List<string>();
            foreach (ListItem li in this.Items)
            {
                string htmlText = "<a ";
                // An item with an empty Value is written as an anchor with no href.
                if (!string.IsNullOrEmpty(li.Value))
                {
                    // ResolveUrl turns an app-relative "~/" path into one the browser can use.
                    string hrefPath = this.ResolveUrl(li.Value) as string;
                    // Attribute values are written quoted and encoded.
                    htmlText += " href =\"" + HttpUtility.HtmlAttributeEncode(hrefPath) + "\"";
                }
                foreach (string sKey in li.Attributes.Keys)
                {
                    string sValue = li.Attributes[sKey] as string;
                    htmlText += " " + sKey + "=\"" + HttpUtility.HtmlAttributeEncode(sValue) + "\"";
                }
                // Unlike the attributes, the item text is written as it stands.
                htmlText += ">" + li.Text + "</a>";
                lst.Add(htmlText);
            }
            // For example, Home with "~/" and News with "" using the default separator give the
            // Home link, then " > ", then the News anchor without an href.
            return String.Join(this.Separator, lst.ToArray());
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The image is written only when ImageUrl is set and comes before the span.
            if (this.ImageUrl != string.Empty)
            {
                writer.Write("<img src='" + this.ResolveUrl(this.ImageUrl) + "' border='0px'/>");
            }
            writer.Write("<span>");
            if (this.Text != string.Empty)
            {
                writer.Write(this.Text);
            }
            writer.Write(GetHtmlText());
            writer.Write("</span>");
        }

        #endregion

        #region Field

        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Category("Appearance")]
        public string Text
        {
            get
            {
                // The value is stored under the ViewState key "Body".
                object value = this.ViewState["Body"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState["Body"] = value;
            }
        }

        [Category("Appearance"), DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Editor(typeof(UrlEditor), typeof(UITypeEditor))]
        public string ImageUrl
        {
            get
            {
                object value = this.ViewState["ImageUrl"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState["ImageUrl"] = value;
            }
        }

        [Category("Appearance")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [DefaultValue(">")]
        public string Separator
        {
            get
            {
                object value = this.ViewState["Separator"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    // When unset, the getter returns " > ", with spaces around the sign.
                    return " > ";
                }
            }
            set
            {
                this.ViewState["Separator"] = value;
            }
        }

        #endregion
    }
}

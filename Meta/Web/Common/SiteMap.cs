/*
 * A breadcrumb built from context state: pages add name/url pairs to a NameValueCollection stored
 * in MContext.Current under MapNodes and can set a caption. At render time the control copies
 * those pairs into its MapPathbar items. Nothing is rendered when no nodes were added.
 */
using System;
using System.Collections.Specialized;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Meta.Web.Common
{
    public class SiteMap : MapPathbar
    {
        public static NameValueCollection MapNodes
        {
            get
            {
                Web.CurrentContext mc = MContext.Current;
                NameValueCollection nodes = mc["MapNodes"] as NameValueCollection;
                // The collection is created on first access, so AddNode can be called before
                // anything else reads it.
                if (nodes == null)
                {
                    nodes = new NameValueCollection();
                    mc["MapNodes"] = nodes;
                }
                return nodes;
            }
        }

        /// <summary>
        /// Node names act as format strings: a node "Order {0}" with TextFormat("42") becomes
        /// "Order 42". Call this after adding the nodes, because it replaces the collection with a
        /// formatted copy.
        /// </summary>
        public static void TextFormat(params String[] o)
          {

              NameValueCollection cNodes = new NameValueCollection();
              NameValueCollection nodes = SiteMap.MapNodes;
              foreach (string key in nodes.Keys)
              {
                  cNodes.Add(string.Format(key, o), nodes[key]);
              }
              MContext.Current["MapNodes"] = cNodes;
          }

        public static void SetText(string text)
        {
            MContext.Current["SiteMapText"] = text;
        }

        public static void AddNode(string node, string url)
        {
            // NameValueCollection merges a repeated name into one key, joining its urls with
            // commas.
            SiteMap.MapNodes.Add(node, url);
        }

        public static void AddNode(string node)
        {
            SiteMap.MapNodes.Add(node, "");
        }

        private void SetNodes()
        {
            NameValueCollection nodes = MapNodes;
            this.Items.Clear();
            foreach (string key in nodes.Keys)
            {
                this.Add(key, nodes[key]);
            }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            if (MapNodes.Count == 0)
            {
                return;
            }
            string text = MContext.Current["SiteMapText"] as string;
            // Without SetText, the caption falls back to the localized location string.
            if (string.IsNullOrEmpty(text))
            {     
               this.Text = MContext.GetString("location");
            }
            else
            {
                this.Text = text;
            }        
            if (!this.DesignMode)
            {
                this.SetNodes();
            }          
            base.Render(writer);
        }
    }
}

/*
 * Fills a drop-down with the visible plugin entries from ContentConfig and exposes the chosen ID
 * as an integer through IValue. Items are built in OnLoad only on the first request, so on
 * postbacks the list comes back from view state. Item texts are passed through
 * ResourceLoader.Replace only at render time. CurrentEntity shows the resource-replaced name of
 * the entity named by the "t" query string value.
 */
using System.Collections.Generic;
using Meta.Contents;
using Meta.Controls;
using Meta.Web;

namespace Meta.Web.UI
{
    public class ContentTypeSelect : global::System.Web.UI.WebControls.DropDownList, IValue
    {

        /// <summary>
        /// Texts are rewritten here, after view state has been saved, so the stored items keep
        /// their original text and each render replaces from that same source text.
        /// </summary>
        protected override void Render(global::System.Web.UI.HtmlTextWriter writer)
        {
            foreach(global::System.Web.UI.WebControls.ListItem li in this.Items)
            {
                li.Text = ResourceLoader.Replace(li.Text);
            }
            base.Render(writer);
        }

        protected override void OnLoad(global::System.EventArgs e)
        {
            base.OnLoad(e);
            if (!this.Page.IsPostBack)
            {
                // The none entry is added before any plugin item, with value "-1". Its text
                // defaults to "$noselected", which Render then passes to ResourceLoader.Replace.
                if(InsertNull)
                {
                    this.Items.Add(new global::System.Web.UI.WebControls.ListItem(NoneText,"-1"));
                }
                List<PluginItem> ps = ContentConfig.GetConfig().Items;
                foreach (PluginItem p in ps)
                {
                    if (p.Visible)
                    {
                        this.Items.Add(new global::System.Web.UI.WebControls.ListItem(p.Name, p.ID.ToString()));
                    }
                }
            }
            // This runs on every request, outside the postback check. An empty OnChange adds no
            // attribute.
            if (!string.IsNullOrEmpty(OnChange))
            {
                this.Attributes.Add("onchange", OnChange);
            }
        }

        public string NoneText
        {
            get
            {
                object o = this.ViewState["NoneText"];
                if (o != null)
                    return (string)o;
                else
                    return "$noselected";
            }
            set
            {
                this.ViewState["NoneText"] = value;
            }
        }

        public bool InsertNull
        {
            get
            {
                object o = this.ViewState["InsertNull"];
                return o!=null && (bool)o;
            }
            set
            {
                this.ViewState["InsertNull"] = value;
            }
        }
        public string OnChange
        {
            get
            {
                object o = this.ViewState["OnChange"];
                if (o != null)
                    return (string)o;
                else
                    return "";
            }
            set
            {
                this.ViewState["OnChange"] = value;
            }
        }

        #region IValue ≥…‘±
        public void SetParam(object o)
        {

        }

        /// <summary>
        /// The getter parses SelectedValue as an int, so the none item gives -1. The setter writes
        /// value.ToString(), which has to equal one of the item values.
        /// </summary>
        public object Value
        {
            get
            {
                return global::System.Int32.Parse( this.SelectedValue);
            }
            set
            {
                this.SelectedValue = value.ToString();
            }
        }

        #endregion
    }

    public class CurrentEntity : global::System.Web.UI.WebControls.Literal
    {

        protected override void OnLoad(global::System.EventArgs e)
        {
            base.OnLoad(e);
            string entity = MContext.GetQueryString("t");
            // The entity is looked up by the raw query string value. When no node matches, Text
            // keeps whatever it already had.
            Meta.Data.Entity entitye = Data.EntityConfig.GetConfig().FindNode(entity);
            if (entitye != null)
            {
                Text = ResourceLoader.Replace(entitye.Name);
            }
        }

    }
}

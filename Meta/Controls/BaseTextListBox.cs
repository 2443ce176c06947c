/*
 * A text box for a visible text, with a hidden field beside it that holds the chosen value, and an
 * ASP.NET client callback that fetches matching entries. CreateChildControls adds the hidden
 * field, Render writes it after the box, and OnPreRender registers a script that ties both client
 * ids together and fires the callback with the box's current text. On the server
 * RaiseCallbackEvent runs first and stores the encoded entries in result, which GetCallbackResult
 * then returns. Subclasses supply entries through GetDataSource and the shown text through
 * TextByValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    public class BaseTextListBox : TextBox, INamingContainer, IValue, ICallbackEventHandler
    {
        /// <summary>
        /// Holds the value half of the pair; its ID "value" is made unique on the client by this
        /// naming container.
        /// </summary>
        HiddenField txtValue = new HiddenField();
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // Written right after the text box's own markup so the hidden input sits next to it.
            txtValue.RenderControl(writer);
        }
        protected override void CreateChildControls()
        {
            txtValue.ID = "value";
            this.Controls.Add(txtValue);
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.AutoComplete, "off");
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Page.ClientScript.RegisterClientScriptResource(typeof(TextListBox), "Meta.Controls.Resources.textlistbox2.js");
            string js = "<script type='text/javascript'>";
            // On the client "this.value" is the box's current text, sent as eventArgument; the
            // reply goes to the client function __listdatabind.
            string call = Page.ClientScript.GetCallbackEventReference(this, "this.value", "__listdatabind", null);
            js += "regBox('" + ClientID + "','" + txtValue.ClientID + "',function(){" + call + "})";
            js += "</script>";
            // Keyed by ClientID, so each instance on the page registers its own script once.
            Page.ClientScript.RegisterStartupScript(typeof(string), this.ClientID, js);
        }
        public virtual object Value
        {
            get
            {
                return txtValue.Value;
            }
            set
            {
                // Null leaves both value and text as they were; otherwise the text is rebuilt from
                // the value through TextByValue, which returns "" in this class.
                if (value != null)
                {
                    txtValue.Value = value.ToString();
                    this.Text = TextByValue(txtValue.Value);
                }
            }
        }
        public void SetParam(object o)
        {
        }
        protected virtual string TextByValue(string value)
        {
            return "";
        }
        protected virtual Hashtable GetDataSource(string arg)
        {
            Hashtable ht = new Hashtable();
            // An empty argument gives an empty table; any other argument, e.g. "a", gives one
            // entry with key 1.
            if (arg != "")
            {
                ht.Add(1, "测试");
            }
            return ht;

        }
        /// <summary>
        /// Shared by the two callback methods: filled by RaiseCallbackEvent and read by
        /// GetCallbackResult in the same request.
        /// </summary>
        string result = "";
        public string GetCallbackResult()
        {
            return result;
        }
        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable ht = GetDataSource(eventArgument);
            List<string> arr = new List<string>();
            foreach (object k in ht.Keys)
            {
                // Each entry becomes "text:key", e.g. key 1 with value "测试" gives "测试:1".
                arr.Add(ht[k].ToString() + ":" + k.ToString());
            }

            // Entries are joined with '^'; Hashtable keys have no set order, so the client list
            // order is not fixed. An empty table gives "".
            result = string.Join("^", arr.ToArray());
        }
    }
}

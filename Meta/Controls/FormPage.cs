/*
 * Makes a page's form post back to the URL as requested and adds a submit guard. The custom writer
 * rewrites action attributes, and prerender hooks waiting() from load.js into form submission.
 */
using System;
using System.Web.UI;
using System.IO;

namespace Meta.Controls
{
    public class FormPage : Page
    {
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        protected override HtmlTextWriter CreateHtmlTextWriter(TextWriter writer)
        {
            return new FormHtmlTextWriter(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string key = GetType().ToString();
            if (!ClientScript.IsClientScriptBlockRegistered(key))
            {
                // Form submission is cancelled whenever waiting() returns false.
                ClientScript.RegisterOnSubmitStatement(typeof(FormPage), key, @"if(!waiting()) return false;");
                ClientScript.RegisterClientScriptResource(typeof(FormPage), "Meta.Controls.Resources.load.js");
            }
        }

        internal class FormHtmlTextWriter : HtmlTextWriter
        {
            string url;
            internal FormHtmlTextWriter(TextWriter writer) : base(writer) 
            {
                // RawUrl, the path plus query string, is read once when the writer is created and
                // used for every action attribute it writes.
                url = System.Web.HttpContext.Current.Request.RawUrl;
            }

            public override void WriteAttribute(string name, string value, bool fEncode)
            {
                if (url != null)
                {
                    // The name is compared case-insensitively, so any attribute named action on
                    // any element written through this writer takes the raw URL.
                    if (string.Compare(name, "action", true)==0)
                    {
                        value = url;
                    }
                }
                base.WriteAttribute(name, value, fEncode);
            }
        }
    }
}

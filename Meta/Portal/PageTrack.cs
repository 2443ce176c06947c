/*
 * Collects key/value pairs and emits a JavaScript function that posts them to PostUrl through
 * ___AjaxPostData, optionally passing a receiving element looked up by id.
 */
using System.Collections.Specialized;
using System.Text;

namespace Meta.Portal
{
    public class PageTrack : NameValueCollection
    {
        private string receiveElement;
        private string postUrl;

        public string ReceiveElement
        {
            get { return receiveElement; }
            set { receiveElement = value; }
        }
        public string PostUrl
        {
            get { return postUrl; }
            set { postUrl = value; }
        }

        public string Register(string function)
        {
            // With no pairs, no script is produced and callers get an empty string.
            if (this.Count == 0)
            {
                return "";
            }

            StringBuilder code = new StringBuilder();
            code.Append("function " + function + "(){\n");
            string postKeys = "";
            string postValues = "";
            bool append = false;

            // Keys and values are joined by commas in matching order; e.g. a=1 and b=2 post data
            // '1,2' to PostUrl?key=a,b.
            foreach (string key in this.Keys)
            {
                if (append)
                {
                    postKeys += ",";
                    postValues += ",";
                }
                else
                {
                    append = true;
                }
                postKeys += key;
                postValues += this[key];
            }

            // Values and keys are JavaScript-string-encoded; PostUrl and ReceiveElement are
            // inserted as given.
            code.Append("var data = '" + System.Web.HttpUtility.JavaScriptStringEncode(postValues) + "';\n");
            code.Append("var url = '" + PostUrl + "?key=" + System.Web.HttpUtility.JavaScriptStringEncode(postKeys) + "';\n");
            if (string.IsNullOrEmpty(ReceiveElement))
            {
                code.Append("___AjaxPostData(url,data,null);\n");
            }
            else
            {
                code.Append("var e = document.getElementById('" + ReceiveElement + "');\n");
                code.Append("___AjaxPostData(url,data,e);\n");
            }
            code.Append("}\n");


            return code.ToString();
        }
    }
}

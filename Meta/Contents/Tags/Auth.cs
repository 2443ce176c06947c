/*
 * Renders a verification image served by the application's ac.ashx handler, and checks the code
 * the visitor types into it. Write adds script that puts the typed code, an optional error script
 * and the success script into the posted data. GetCallbackResult validates the code with
 * AuthcodeHandler.IsMatch. It answers with a "lormetia_fun:" prefix so the client runs the call or
 * error script, or with "lormetia_msg:" so it shows a message.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Text;
    using System.Web;
    using System.Web.UI;

    using Meta.Generating;
    using Meta.Generating.Tags;

    public class Auth : MetahodTag
    {
        #region constructor and destructor
        public Auth() { }

        public Auth(string expression) : base(expression) { }

        public Auth(string att, string par) : base(att, par) { }


        /// <summary>
        /// The base call runs first, but its return value is discarded and only the img markup is
        /// returned. A style attribute is added only when it is non-empty.
        /// </summary>
        public override string RenderContents()
        {
            base.RenderContents();
            string style=Attributes["style"];
            string img = "<img id='"+ID+"' src='" + Meta.MContext.ApplicationPath + "/ac.ashx'";
            if (!string.IsNullOrEmpty(style))
            {
                img += " style='"+style+"'";
            }
            img+="  />";
            return img;
        }

        protected override void Write(StringBuilder sb)
        {
            string call=Attributes["call"];
            string error=Attributes["error"];
            // Relies on the surrounding client script to provide a variable c holding the typed
            // code and a data string being built. The call value is always appended, even when
            // empty.
            sb.Append("data+='&code='+c;");
            if (!string.IsNullOrEmpty(error))
            {
                sb.Append("data+='&error=" + error + "';");
            }
            sb.Append("data+='&call=" + call + "';");
            
        }

        public override string GetCallbackResult(HttpRequest request)
        {
            try
            {
                string a = request["code"];
                // A null, empty or non-matching code takes the failure branch. Without an error
                // attribute, the client gets a fixed message instead of a script.
                if (string.IsNullOrEmpty(a) || !AuthcodeHandler.IsMatch(a))
                {
                    string error = request["error"];
                    if (string.IsNullOrEmpty(error))
                        return "lormetia_msg:" + "验证码错误!";
                    return "lormetia_fun:" + error + ";";
                }
                
                string call= request["call"];
                return "lormetia_fun:" + call + ";";
            }
            catch (Exception ex)
            {
                // Any exception is reported to the client as a message carrying the exception
                // text.
                return "lormetia_msg:" + ex.Message;
            }
        }

        #endregion
    }
}

/*
 * Edits a '|'-joined list of strings, kept in the hidden field's value, as a table of text boxes
 * with per-row delete links and an add link. Each edit is an ASP.NET client callback: the script
 * sends the operation code and the current joined value, plus the row index and text for
 * everything except adds. RaiseCallbackEvent rebuilds and changes the list. GetCallbackResult then
 * returns the new table and joined value, which the script writes back into the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{


    [ToolboxData("<{0}:TextBoxCollection runat=server></{0}:TextBoxCollection>"), System.Drawing.ToolboxBitmap(typeof(NameValueControl), "Resource.Control.bmp")]
    public class TextBoxCollection : HiddenField, ICallbackEventHandler, IValue
    {
        /// <summary>
        /// Set only by RaiseCallbackEvent and read by GetCallbackResult within the same callback
        /// request.
        /// </summary>
        List<string> array;

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write("<div id='" + ClientID + "_v'>");
            // An empty Value still splits into one empty entry, so a new control shows one blank
            // text box.
            List<string> arr = StrArray(Value);
            writer.Write(BuildHtml(arr));
            writer.Write("</div>");
        }

        List<string> StrArray(string str)
        {
            List<string> arr = new List<string>();
            foreach (var item in str.Split('|'))
            {
                arr.Add(item);
            }
            return arr;
        }

        string BuildHtml(List<string> arr)
        {
            StringBuilder sb = new StringBuilder();
            // Rows are numbered from 1; the number forms the input ids ClientID_x1, ClientID_x2
            // and so on, and is the index the server receives.
            int ix = 1;
            sb.AppendLine("<table width='98%' cellpadding='0' cellspacing='0' border='0'>");
            foreach (string str in arr)
            {
                sb.Append("  <tr>");
                sb.Append("    <td><input type='text' style='width:98%' onchange='_handlePost_" + ClientID + "(\"u\"," + ix.ToString() + ")' id='" + ClientID + "_x" + ix + "' value='" + HttpUtility.HtmlEncode(str) + "'/></td>");
                sb.Append("    <td width='60px' align='center'><a href='javascript:_handlePost_" + ClientID + "(\"d\"," + ix.ToString() + ")'>删除</a></td>");
                sb.Append("  </tr>");
                ix++;
            }
            sb.AppendLine("<tr><td colspan='2'><a href='javascript:_handlePost_" + ClientID + "(\"a\"," + ix.ToString() + ")'>增加</a></td></tr>");
            sb.AppendLine("</table>");
            return sb.ToString();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script block is registered once per control instance, and the [id] placeholders use
            // this instance's ClientID, so each instance on a page is wired up separately.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(GetType(), GetType().FullName + ClientID))
            {
                // The generated call passes the script variable flag as its argument and uses
                // textboxGet_ plus this ClientID as the reply handler.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + ClientID, script.Replace("[id]", ClientID)
                    .Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "textboxGet_" + ClientID, null)));
            }
        }

        static string script = @"
<script type ='text/javascript'> 
 function _handlePost_[id](p,i){
      var src=document.getElementById('[id]').value;
      var flag='p='+p+'&s='+encodeURIComponent(src);      
      if (p!='a'){       
         var val=document.getElementById('[id]_x'+i).value;      
         flag += '&i='+i+'&v='+encodeURIComponent(val);
       }       
      [DoCallback];  
 }
 function textboxGet_[id](args,context){
     var a = args.split('######');
     document.getElementById('[id]_v').innerHTML = a[0];
     document.getElementById('[id]').value = a[1];
}
</script>";
        public string GetCallbackResult()
        {
            // The client splits the reply on '######' into table markup and the new joined value.
            return BuildHtml(array) + "######" + string.Join("|", array.ToArray());
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable ht = ToArray(eventArgument);
            string p = ht["p"].ToString();
            int i = TypeParse.ToInt(ht["i"]);
            string source = ht["s"].ToString();
            // The list comes from the value the browser sent; for example s="x|y", p="d", i=2
            // removes "y", and the reply sets the hidden value to "x".
            array = StrArray(source); ;
            if (p == "u")
            {
                array[i - 1] = ht["v"].ToString();
            }
            else if (p == "d")
            {
                array.RemoveAt(i - 1);
            }
            else if (p == "s")//save
            {
            }
            else if (p == "a")
            {
                // An empty entry renders as a new blank row; p="s" leaves the list unchanged, so
                // the reply only redraws it.
                array.Add("");
            }
        }

        Hashtable ToArray(string data)
        {
            Hashtable ht = new Hashtable();
            // The script URL-encodes values, so '&' and '=' inside them don't break this split;
            // pairs without '=' are skipped.
            string[] strArray = data.Split('&');
            foreach (string str in strArray)
            {
                string[] arr = str.Split('=');
                if (arr.Length > 1)
                {
                    ht.Add(arr[0], HttpUtility.UrlDecode(arr[1]));
                }
            }
            return ht;
        }

        #region IValue 成员

        /// <summary>
        /// Maps IValue onto the hidden field's Value; assigning null is ignored.
        /// </summary>
        object IValue.Value
        {
            get
            {
                return Value;
            }
            set
            {
                if (value != null)
                    Value = value.ToString();
            }
        }

        void IValue.SetParam(object o)
        {

        }
        #endregion

    }
}

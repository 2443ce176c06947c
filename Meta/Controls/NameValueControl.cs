/*
 * Edits a list of name/value pairs kept in a hidden field as one string of {[name][value]} groups,
 * and renders them as a table of text boxes. Each add, edit or delete in the browser runs the
 * registered handlePost script. That script sends the action, the row number and the current
 * hidden-field string through an ASP.NET client callback. RaiseCallbackEvent parses the string
 * into _pros and applies the change. GetCallbackResult returns the new table HTML and the new
 * source string joined by ######, and namevalueGet writes them back into the div and the hidden
 * field, with no postback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Collections;

namespace Meta.Controls
{
    [ToolboxData("<{0}:NameValueControl runat=server></{0}:NameValueControl>")]
    [ToolboxBitmap(typeof(NameValueControl), "Resource.Control.bmp")]
    public class NameValueControl : HiddenField, ICallbackEventHandler,IValue
    {
        #region 属性和变量
        /// <summary>
        /// The lazy groups stop at the first "][" and "]}", so "{[a][1]}{[b][2]}" yields two
        /// matches, a=1 and b=2; Singleline lets a name or value span lines.
        /// </summary>
        private static readonly Regex regex = new Regex(@"\{\[(?<name>.*?)\]\[(?<value>.*?)\]\}", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
        private class Property
        {
            public string Name;
            public string Value;
        }
        /// <summary>
        /// [id] becomes the ClientID and [DoCallback] the callback call, so each instance gets its
        /// own handlePost and namevalueGet. The request is p=action&amp;s=source, plus i, k and v
        /// for every action except add. The hidden field id, the _n/_c input ids and the _v div id
        /// must match those written by Render and HtmlText.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
 function handlePost[id](p,i){
      var src=document.getElementById('[id]').value;
      var flag='p='+p+'&s='+encodeURIComponent(src);      
      if (p!='a'){       
         var key=document.getElementById('[id]_n'+i).value;
         var val=document.getElementById('[id]_c'+i).value;
         flag += '&i='+i+'&k='+encodeURIComponent(key)+'&v='+encodeURIComponent(val);
       }       
      [DoCallback];  
 }
 function namevalueGet[id](args,context){
     var a = args.split('######');
     document.getElementById('[id]_v').innerHTML = a[0];
     document.getElementById('[id]').value = a[1];
}
</script>";
        #endregion

        #region 事件处理
        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult within the same callback
        /// request; a normal page request never sets it.
        /// </summary>
        private List<Property> _pros;
        /// <summary>
        /// 获取属性信息
        /// </summary>
        private List<Property> GetPropertyInfo(string data)
        {
            List<Property> pros = new List<Property>();
            Match match = regex.Match(data);
            while (match.Success)
            {
                Property pro = new Property();
                pro.Name = match.Groups["name"].Value;
                pro.Value = match.Groups["value"].Value;
                pros.Add(pro);
                // 下一个
                match = match.NextMatch();
            }
            return pros;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write("<div id='" + this.ClientID + "_v'>");
            // The table is rebuilt from the hidden field's current value on every render, so the
            // field is the only store of the pairs.
            writer.Write(this.HtmlText(this.GetPropertyInfo(this.Value)));
            writer.Write("</div>");
        }

        private string HtmlText(List<Property> pros)
        {
            StringBuilder str = new StringBuilder();
            // Row numbers start at 1 and match the _n/_c ids and the i argument; the add link also
            // passes 1, which the add action does not use.
            int p = 1;
            str.AppendLine("<table width='100%' cellpadding='0' cellspacing='0' border='0'>");
            str.AppendLine(" <tr style='background-color:#f0f0f0'>");
            str.AppendLine("  <td width='160px'></td><td></td>");
            str.AppendLine("  <td width='60px' align='center'><a href='javascript:handlePost" + this.ClientID + "(\"a\"," + p.ToString() + ")'>增加</a></td>");
            str.AppendLine("  </tr>");

            foreach (Property pro in pros)
            {
                str.AppendLine("  <tr>");
                // Names and values are HTML-encoded because they come straight from the stored
                // string.
                str.AppendLine("    <td><input type='text' onchange='handlePost" + this.ClientID + "(\"u\"," + p.ToString() + ")' id='" + this.ClientID + "_n" + p + "' value=\"" + HttpUtility.HtmlEncode(pro.Name) + "\"/></td>");
                str.AppendLine("    <td><input type='text' onchange='handlePost" + this.ClientID + "(\"u\"," + p.ToString() + ")'"
                    + " style='width:98%' id='" + this.ClientID + "_c" + p + "'  value=\"" + HttpUtility.HtmlEncode(pro.Value) + "\"/></td>");
                str.AppendLine("    <td width='60px' align='center'><a href='javascript:handlePost" + this.ClientID + "(\"d\"," + p.ToString() + ")'>删除</a></td>");
                str.AppendLine("  </tr>");
                p++;
            }
            str.AppendLine(" </table>");
            return str.ToString();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The key is the type name plus the ClientID, so each instance on a page registers its
            // own script once.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), this.GetType().FullName + this.ClientID))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                    this.GetType().FullName + this.ClientID, script.Replace("[id]", this.ClientID)
                    .Replace("[DoCallback]", this.Page.ClientScript.GetCallbackEventReference(this, "flag", "namevalueGet" + this.ClientID, null)));
            }
        }

        public string GetCallbackResult()
        {
            return this.HtmlText(_pros) + "######" + this.ToSource(_pros);
        }

        /// <summary>
        /// Rows are addressed by the 1-based i from the browser, so i=2 updates or removes
        /// _pros[1]. Update overwrites both name and value from k and v. The s action changes
        /// nothing, so the result just re-renders the source. Add appends an empty pair, and an
        /// unknown action leaves the list as parsed.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable tab = ToArray(eventArgument);
            string p = tab["p"].ToString();
            int i = TypeParse.ToInt(tab["i"]);
            string src = tab["s"].ToString(); // 数据源
            _pros = GetPropertyInfo(src);
            if (p == "u")
            {
                string v = tab["v"].ToString();
                string k = tab["k"].ToString();
                _pros[i - 1].Value = v;
                _pros[i - 1].Name = k;
            }
            else if (p == "d")
            {
                _pros.RemoveAt(i - 1);
            }
            else if (p == "s")
            {
            }
            else if (p == "a")
            {
                Property pro = new Property();
                pro.Name = "";
                pro.Value = "";
                _pros.Add(pro);
            }
        }

        private string ToSource(List<Property> pros)
        {
            string str = "";
            foreach (Property pro in pros)
            {
                // Writes the pairs back in the format the regex reads, so the hidden field feeds
                // GetPropertyInfo again on the next callback.
                str += "{[" + pro.Name + "][" + pro.Value + "]}";
            }
            return str;
        }

        private Hashtable ToArray(string data)
        {
            Hashtable args = new Hashtable();
            // Items without '=' are skipped; the script escaped s, k and v with
            // encodeURIComponent, so an '=' or '&' inside them does not split here.
            foreach (string item in data.Split('&'))
            {
                string[] p = item.Split('=');
                if (p.Length > 1)
                {
                    args[p[0]] = Uri.UnescapeDataString(p[1]);
                }
            }
            return args;
        }

        #endregion

        #region IValue 成员

        /// <summary>
        /// Maps IValue onto the HiddenField's string Value; a null assignment is ignored.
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
                {
                    Value = value.ToString();
                }
            }
        }

        void IValue.SetParam(object o)
        {
        }

        #endregion
    }
}

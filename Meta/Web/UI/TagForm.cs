/*
 * Renders a standalone HTML page that lets a user fill in a template tag's parameters and insert
 * the finished tag into the opener window's editor. Render reads the tag name from query value t
 * and the target from w, creates the tag's interpreter, and builds a table of inputs from its
 * IDesgin parameters when it has them. It then fills the placeholders in the html template and
 * writes the page. On OK, the page script InsertTag joins the non-empty input ids and values into
 * an opening tag, wraps the _default text in it, and calls window.opener.insertAtCaret with the
 * target.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Web.UI;
using Meta.Data;
using Meta;

namespace Meta.Web.UI
{
    public class TagForm : WebControl
    {
        /// <summary>
        /// Placeholders: [p] takes the parameter table, [tit] and [des] take HTML text, and
        /// [tagName] and [ftb] sit inside single-quoted script strings, which is why Render passes
        /// those two through EncodeScriptString.
        /// </summary>
        string html = @"
<html>
<head>
    <title>Tag Designer</title>
    <meta http-equiv='Content_Type' content='text/html; charset=utf-8'>
    <style type='text/css'>
      html, body {	background-color: #ECE9D8;	color: #000000; font: 11px Tahoma,Verdana,sans-serif; 	padding: 0px; }
     .des{ border-bottom:1px solid #f3f3f3;padding:5px; height:20px;}
      body { margin: 5px; } form { margin: 0px; padding: 0px;}
      .help{ margin:5px;padding:2px;}
       input{width:80px}
      table {   font: 11px Tahoma,Verdana,sans-serif;}
      form p {   margin-top: 5px;   margin-bottom: 5px; }
      h3 { margin: 0; margin-top: 4px;  margin-bottom: 5px; font-size: 12px; border-bottom: 2px solid #90A8F0; color: #90A8F0;}
      button { width: 75px; }
     .footer { border-top:2px solid #90A8F0; padding-top: 3px; margin-top: 4px; text-align:right; }
    </style>
<script type='text/javascript'>
      function InsertTag() {	
             var all = document.getElementsByTagName('input');
             var result = '<[tagName] ';

             for(var i =0;i<all.length;i++){
                if ( all[i].value!='')
                   result += ' '+all[i].id+'='+ all[i].value;
             }
             result +=  '>'+ document.getElementById('_default').value+'</[tagName]>';          
                   
            window.opener.insertAtCaret('[ftb]',result);
            return true;
    }
</script>

</head>
<body>
    <form action='' onsubmit='FTB_InsertTag();window.close();'>
        <table width='100%'  height='100%'>
            <tr>
                <td>
                    <h3>[tit]</h3>
                </td>
            </tr>
            <tr>
                <td class='des' valign='top'>
                    [des]
                </td>
            </tr>
            <tr>
                <td>
                    <table width='100%' height='100%'>
                        <tr>
                            <td id='parem'>
                          [p]
                            </td>
                        </tr>                        
                        <tr>
                            <td height='100%'>
                            </td>
                        </tr>
                        <tr>
                            <td >
                                <div class='footer'>
                                    <button type='button' name='insert' id='insert' onclick='if ( InsertTag()) window.close();'>
                                        OK</button>
                                    <button type='button' name='cancel' id='cancelButton' onclick='window.close();'>
                                        Cancel</button></div>
                            </td>
                        </tr>
                    </table>
                </td>
            </tr>
        </table>
    </form>
</body>
</html>";
        protected override void Render(HtmlTextWriter writer)
        {
            string p = "<table>";
            string tagname = MContext.GetQueryString("t");
            if (string.IsNullOrEmpty(tagname))
            {
                DivDialog.ShowDialog(ResourceLoader.GetString("invalid paramter"));
            }
            // The query value writes ":" as "|", so t=a|b names the tag a:b.
            string name = tagname.Replace("|", ":");
            string ftb = MContext.GetQueryString("w");
            TagCreater tag = new TagCreater(tagname.Replace("|", ":"));
            Type tt = tag.GetTagType;
            IInterpreter tml = tag.CreateInterpreter("");
            string des = "";
            string title = "";
            // Matches the interface by full name; only interpreters that pass get a title, a
            // description and one input row per parameter.
            if (tml.GetType().GetInterface(typeof(IDesgin).FullName) != null)
            {
                List<TagParam> items = (tml as IDesgin).GetTagParams;
                title = (tml as IDesgin).Title;
                des = (tml as IDesgin).Description;
                foreach (TagParam tp in items)
                {
                    // Each input's id is the parameter name, which InsertTag uses as the attribute
                    // name; an input left empty is omitted from the tag.
                    p += "<tr><td width='60px'>" + tp.Title + "</td><td width='80px'><input type=text id='" + tp.Name + "' value='" + tp.DefaultValue + "'></input></td><td><div class='help'>" + tp.Description + "</div></td></tr>";
                }
            }
            // Without IDesgin, an empty TagParam is used, so the default-content row is still
            // shown, with an empty label and an empty textarea.
            TagParam tm = tml is IDesgin ? (tml as IDesgin).DefaulParam : new TagParam();
            string titleDefault = string.IsNullOrEmpty(tm.Title) ? "" : tm.Title;
            string desDefault = string.IsNullOrEmpty(tm.Description) ? "" : tm.Description;
            string defaultValue = string.IsNullOrEmpty(tm.DefaultValue) ? "" : tm.DefaultValue;
            p += "<tr><td width='60px' valign='top'><b>" + titleDefault + ":</b></td><td colspan=2>" + desDefault + "</td></tr>";
            // InsertTag reads this textarea by the id _default for the text between the opening
            // and closing tag; its loop over input elements never includes it.
            p += "<tr><td width='60px' valign='top'></td><td colspan=2><textarea id='_default' rows='6' cols='46'>" + defaultValue + "</textarea></td></tr>";
            p += "</table>";
            string html = this.html.Replace("[p]", p);
            html = html.Replace("[tagName]", EncodeScriptString(name));
            html = html.Replace("[ftb]", EncodeScriptString(ftb));
            html = html.Replace("[tit]", title);
            html = html.Replace("[des]", des); 
            writer.Write(html);
        }

        private static string EncodeScriptString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                // Besides control characters, quotes and the backslash, the check also escapes <,
                // > and &, and U+2028 and U+2029, which JavaScript treats as line terminators
                // inside string literals.
                if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}

/*
 * Renders a standalone popup page that builds a tag and inserts it into a rich text editor in
 * window.opener. Render reads the tag name (t) and the editor id (ftb) from the query string and
 * creates an interpreter for the tag. When that interpreter implements IDesgin, its parameters
 * become labelled input boxes. Render then adds a textarea for the tag body, fills the
 * placeholders in the html template and writes the page directly.
 */
using Meta.Portal;
using System.Collections.Generic;
using System.Web;
using Meta.Portal.Tags;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using System;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using FendeVo.Configuration;
using FendeVo.Publishing;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace FendeVo.Publishing
{
    public class TagForm : WebControl
    {
        /// <summary>
        /// Template with the placeholders [p], [tagName], [ftb], [tit] and [des] that Render
        /// replaces. InsertTag collects every input with a non-empty value as an id=value pair and
        /// wraps the _default textarea text in the tag. For example, tag x:y, input a=1 and body hi
        /// give "&lt;x:y  a=1&gt;hi&lt;/x:y&gt;", which is handed to the opener's FTB_API entry for
        /// [ftb]. The buttons are button elements, so they are not collected.
        /// </summary>
        static readonly string html =

@"
<html>
<head>
    <title>标签设计器</title>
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
                   
            window.opener.FTB_API['[ftb]'].InsertHtml(result);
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
                                        确定</button>
                                    <button type='button' name='cancel' id='cancelButton' onclick='window.close();'>
                                        取消</button></div>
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
            string tagName = MContext.Current.GetQueryString("t");
            if (string.IsNullOrEmpty(tagName))
            {
                Messages.RedirectErrorPage("参数不正确!");
            }

            // The query value uses | in place of :, so t=x|y names the tag x:y.
            string tag = tagName.Replace("|", ":");

            string ftb = MContext.Current.GetQueryString("ftb");

            TagCreater c = new TagCreater(tagName.Replace("|", ":"));

            TagType type = c.GetTagType;

            IInterpreter ch = c.CreateInterpreter("");

            string des = "";
            string title = "";

            // Parameters, title and description come only from interpreters that implement
            // IDesgin. Otherwise the table holds just the default-content rows, and the heading
            // and description stay empty.
            if (ch.GetType().GetInterface(typeof(IDesgin).FullName) != null)
            {
                List<TagParam> ps = (ch as IDesgin).GetTagParams;
                title = (ch as IDesgin).Title;
                des = (ch as IDesgin).Description;
                foreach (TagParam param in ps)
                {
                    // Each row holds the title, an input prefilled with DefaultValue and the help
                    // text. The input's id is param.Name, which InsertTag uses as the attribute
                    // name.
                    p += @"<tr><td width='60px'>" +
                        param.Title + @"</td><td width='80px'><input type=text id='" + param.Name + @"' value='" + param.DefaultValue + @"'></input></td><td><div class='help'>" + param.Description + "</div></td></tr>";
                }
            }

            // Falls back to an empty TagParam, so the labels below use their built-in texts when
            // the interpreter gives no default parameter.
            TagParam defaultTag = (ch is IDesgin ? ((IDesgin)ch).DefaulParam : null) ?? new TagParam();

            string tit = string.IsNullOrEmpty(defaultTag.Title) ? "内容" : defaultTag.Title;
            string tips = string.IsNullOrEmpty(defaultTag.Description) ? "设置标签默认属性,请参考标签说明文档" : defaultTag.Description;

            string def = string.IsNullOrEmpty(defaultTag.DefaultValue) ? "" : defaultTag.DefaultValue;
            p += "<tr><td width='60px' valign='top'><b>" + tit + ":</b></td><td colspan=2>" + tips + "</td></tr>";
            p += "<tr><td width='60px' valign='top'></td><td colspan=2><textarea id='_default' rows='6' cols='46'>" + def + "</textarea></td></tr>";


            p += "</table>";

            // [p] is replaced first. The tag name and editor id are JavaScript-string-encoded
            // because they end up inside the script.
            string result = html.Replace("[p]", p);
            result = result.Replace("[tagName]", HttpUtility.JavaScriptStringEncode(tag));
            result = result.Replace("[ftb]", HttpUtility.JavaScriptStringEncode(ftb ?? ""));
            result = result.Replace("[tit]", title);
            result = result.Replace("[des]", des);

            writer.Write(result);
        }
    }
}

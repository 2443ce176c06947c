/*
 * Renders a complete HTML dialog for designing one portal tag, named by the "t" query string. It
 * creates that tag's interpreter through TagCreater. If the interpreter implements IDesgin, it
 * adds a text input for each TagParam along with the title and description. A textarea for the
 * default content is always added. The pieces are substituted into the html template's
 * placeholders, and the page's InsertTag script turns the filled inputs into markup text sent to
 * the opener window.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Portal;
using Meta.Portal.Tags;
using System.Web.UI.HtmlControls;
namespace FendeVo.Publishing
{
    public class TagFormA : WebControl
    { 
        protected override void Render(HtmlTextWriter writer)
        {

            string con = "<table>";
            string tagName = MContext.Current.GetQueryString("t");
            if (string.IsNullOrEmpty(tagName)) {
                // An empty or missing tag name goes to the error page with a message.
                Messages.RedirectErrorPage("参数不正确!");          
            }

            // The query string carries a tag name with "|" in place of ":", so "a|b" becomes the
            // tag name "a:b".
            tagName = tagName.Replace("|", ":");

            // The "ftb" value names the opener's editor target and is passed through unchanged to
            // insertAtCaret in the page script.
            string readFrom = MContext.Current.GetQueryString("ftb");
    
            TagCreater tagC = new TagCreater(tagName.Replace("|", ":"));
            TagType tt= tagC.GetTagType;
           
            IInterpreter  inter  = tagC.CreateInterpreter("");
            string desc = "";
            string tit = "";
            // Parameter inputs are only emitted when the interpreter implements IDesgin; otherwise
            // the form holds just the default-content textarea, and the title and description stay
            // empty.
            if (inter.GetType().GetInterface(typeof(IDesgin).FullName) != null)
            {
                List<TagParam> tp = ((IDesgin)inter).GetTagParams ;
                tit = ((IDesgin)inter).Title ;
                desc = ((IDesgin)inter).Description;
               
                foreach (TagParam item in tp) {

                    // Each input's id is the parameter name, which InsertTag later writes back out
                    // as the attribute name.
                    con += "<tr><td width='60px'>" + item.Title + "</td><td width='80px'><input type=text id='" + item.Name + "' value='" + item.DefaultValue + "'></input></td><td><div class='help'>"
                        + item.Description + "</div></td></tr>";
            
                }  
                            
            }
            // A missing IDesgin or DefaulParam falls back to an empty TagParam, so the three
            // defaults below take their built-in texts.
            TagParam defaultParam = (inter is IDesgin ? ((IDesgin)inter).DefaulParam : null) ?? new TagParam();

            string defaultTit = string.IsNullOrEmpty(defaultParam.Title) ? "内容" : defaultParam.Title;

            string defaultDe = string.IsNullOrEmpty(defaultParam.Description) ? "设置标签默认属性,请参考标签说明文档" : defaultParam.Description;

            string defaultValue = string.IsNullOrEmpty(defaultParam.DefaultValue) ? "" : defaultParam.DefaultValue;

            con += "<tr><td width='60px' valign='top'><b>" + defaultTit + ":</b></td><td colspan=2>" + defaultDe + "</td></tr>";

            con += "<tr><td width='60px' valign='top'></td><td colspan=2><textarea id='_default' rows='6' cols='46'>" + defaultValue + "</textarea></td></tr>";

            con += "</table>";
            
            // The table built so far replaces [p]. tagName and ftb are JavaScript-string-encoded
            // because they end up inside quoted literals in the script, while the title and
            // description are inserted as they are.
            con = html.Replace("[p]", con);
            con = con.Replace("[tagName]", HttpUtility.JavaScriptStringEncode(tagName));
            con = con.Replace("[ftb]", HttpUtility.JavaScriptStringEncode(readFrom));
            con = con.Replace("[tit]", tit);
            con = con.Replace("[des]", desc);
             
            writer.Write(con); 
        }

        /// <summary>
        /// The template holds the placeholders [p], [tagName], [ftb], [tit] and [des], which Render
        /// replaces. InsertTag reads every input with a non-empty value and adds it as id=value.
        /// For the tag "a:b" with size set to 10 and the default text "hi", it builds "&lt;a:b
        /// size=10&gt;hi&lt;/a:b&gt;".
        /// </summary>
        string html = @"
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

       

      

    }
}

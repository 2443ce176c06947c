/*
 * Renders a whole search page for the entity that the "code" query value names. Render reflects
 * over the entity type's public properties and adds a labelled text box or drop-down for each
 * property whose Find attribute has Show set. It then splices those rows into the page template,
 * whose script sends the filled fields back to the hosting page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;

namespace Meta.Web.Common
{
    public class FindDialog : WebControl
    {
        /// <summary>
        /// Render replaces the [p] marker with the generated field table. tosearch gathers each
        /// input and select with a non-empty value as "&amp;id=value", drops the first '&amp;' and
        /// passes the string to parent.Search, while cancel passes null. Example: a text box Title
        /// holding "abc" and a select Type set to 2 give "Title=abc&amp;Type=2". A select left on
        /// its first option still sends -1, because that value is not empty.
        /// </summary>
        private string html = @"
<html>
<head>
    <title>查找</title>
    <meta http-equiv='Content_Type' content='text/html; charset=utf-8'>  
<script type='text/javascript'>
      function tosearch() {	
             var all = document.getElementsByTagName('input');
             var result = '';

             for(var i =0;i<all.length;i++){
                if ( all[i].value!='')
                   result += '&'+all[i].id+'='+ all[i].value;
             }

             all = document.getElementsByTagName('select');           

             for(var i =0;i<all.length;i++){
                if ( all[i].value!='')
                   result += '&'+all[i].id+'='+ all[i].value;
             }
            
             parent.Search(result.substring(1));            
    }
</script>
<style type='text/css'>
      html, body {	background-color: #ECE9D8;	color: #000000; font: 11px Tahoma,Verdana,sans-serif; 	padding: 0px; }
     .des{ border-bottom:1px solid #f3f3f3;padding:5px; height:20px;}
      body { margin: 5px; } form { margin: 0px; padding: 0px;}
      .help{ margin:5px;padding:2px;}
       input{width:180px}
      table {   font: 11px Tahoma,Verdana,sans-serif;}
      form p {   margin-top: 5px;   margin-bottom: 5px; }
      h3 { margin: 0; margin-top: 4px;  margin-bottom: 5px; font-size: 12px; border-bottom: 2px solid #90A8F0; color: #90A8F0;}
      button { width: 75px; }
     .footer { border-top:2px solid #90A8F0; padding-top: 3px; margin-top: 4px; text-align:right; }
    </style>
</head>
<body>
    <form action=''>
         <table width='100%'  height='100%'>
            <tr>
                <td>
                    <h3>查找</h3>
                </td>
            </tr> 
            <tr>
                <td class='des' valign='top'>
                    如查找日期范围,请在文本框内填写开始日期和截止日，并用“，”号隔开，注意正确书写日期格式(yyyy-MM-dd)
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
                                    <button type='button' name='insert' id='insert' onclick='tosearch()'>
                                        确定</button>
                                    <button type='button' name='cancel' id='cancelButton' onclick='parent.Search(null)'>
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

            string code = MContext.Current.GetQueryString("code");

            // The code must name a configured entity whose Assembly string resolves to a type,
            // because the fields come from that type's properties.
            Type t = EntityConfig.GetConfig.FindNode(code).GetAssemblyType();

            PropertyInfo[] pinfos = t.GetProperties();
            foreach (PropertyInfo item in pinfos)
            {
                {
                    // ObjectHelper reads each property's Find and View attributes: Find decides
                    // whether a row appears, and View gives the caption and an optional
                    // enumeration type.
                    if (ObjectHelper.GetFind(item).Show)
                    {
                        ViewAttribute view = ObjectHelper.GetView(item);
                        if (!string.IsNullOrEmpty(view.EnumType))
                        {
                            // The element id is the property name, which becomes the parameter
                            // name in the string sent to parent.Search; the -1 option stands for
                            // no choice.
                            p += "<tr><td width='120px'>" + view.Caption + "</td><td width='180px'><select id='" + item.Name + "'><option value='-1'>请选择</option>";
                            List<EnumItem> items = Enumerations.GetEnums(view.EnumType);
                            foreach (EnumItem it in items)
                            {
                                p += " <option value=" + it.Id + ">" + it.Text + "</option>";
                            }
                            p += " </select></td></tr>";
                        }
                        else
                        {
                            // Properties with no enumeration type get a plain text box, and the
                            // page's help text asks for a date range as two yyyy-MM-dd dates
                            // separated by a comma.
                            p += "<tr><td width='120px'>" + view.Caption + "</td><td width='180px'><input type=text id='" + item.Name + "'></input></td></tr>";
                        }

                    }
                }
            }
            p += "</table>";

            string res = html.Replace("[p]", p);
            writer.Write(res);
        }
    }
}

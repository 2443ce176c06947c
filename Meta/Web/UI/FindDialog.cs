/*
 * Writes a complete standalone HTML search page instead of a normal control tag. The query string
 * value t names an entity configuration node whose Assembly text is resolved to a type by
 * reflection. Every property whose PropertyAttribute has Query set becomes a labelled input, or a
 * select when an enum type is named. The generated table replaces the [p] marker in the page
 * template. In the browser, tosearch joins all non-empty input and select values into id=value
 * pairs and hands them to parent.popback.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using Meta.Data;

namespace Meta.Web.UI
{
    public class FindDialog : WebControl
    {
        /// <summary>
        /// [p] marks where the field table goes. OK runs tosearch, which strips the leading &amp;
        /// and returns a string such as Name=abc&amp;Kind=2; Cancel calls parent.Search(null). An
        /// untouched select still sends -1, because its prompt option's value is not empty.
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
            
             parent.popback('',result.substring(1));            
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
            string inputhtml = "<table>";
            string t = MContext.GetQueryString("t");



            // FindNode(t).Assembly must hold a type name that Type.GetType can resolve; if it
            // cannot, type is null and GetProperties throws.
            Type type = Type.GetType(Meta.Data.EntityConfig.GetConfig().FindNode(t).Assembly);

            PropertyInfo[] propertys = type.GetProperties();
            PropertyAttribute pa;
            foreach (PropertyInfo property in propertys)
            {
                // Every public property is examined. Only those marked Query produce a row, with
                // Caption as the label and the property name as the element id, and that id
                // becomes the key in the returned string.
                pa = PropertyAttribute.GetAttInfo(property);

                if (pa.Query)
                {
                    if (!string.IsNullOrEmpty(pa.EnumType))
                    {
                        inputhtml += "<tr><td width='120px'>" + pa.Caption + "</td><td width='180px'><select id='" + property.Name + "'><option value='-1'>请选择</option>";

                        // Options come from Dictionarys.GetDDEnums, with each item's Id as the
                        // value and Code as the text, after a leading prompt option whose value is
                        // -1.
                        List<EnumItem> ddsource = Dictionarys.GetDDEnums(pa.EnumType);

                        foreach (EnumItem d in ddsource)
                        {
                            inputhtml += " <option value=" + d.Id + ">" + d.Code + "</option>";
                        }

                        inputhtml += " </select></td></tr>";
                    }
                    else
                    {
                        inputhtml += "<tr><td width='120px'>" + pa.Caption + "</td><td width='180px'><input type=text id='" + property.Name + "'></input></td></tr>";
                    }
                }
            }
            inputhtml += "</table>";

            {
                // The full HTML document is written in place of the control's own tag.
                string target = html.Replace("[p]", inputhtml);
                writer.Write(target);
            }



        }

    }
}

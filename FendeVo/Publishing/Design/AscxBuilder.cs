/*
 * Generates the markup text of an edit control for a given type. The text holds register
 * directives for the mc prefix, an OK and Cancel bar, then one table row per public writable
 * property. Each row pairs a resource literal named after the property with a text box whose id is
 * the property name and whose length is limited to 50 characters.
 */
using System;
using Meta.Portal;
using FendeVo.Design;
using System.Reflection;
using System.Text;
namespace FendeVo.Publishing.Design
{
    /// <summary>
    /// 信息配置用户控件的生成器
    /// </summary>
    public class AscxBuilder
    {
        public static string Build(Type objType)
        {
            StringBuilder tempS =
                new StringBuilder();

            tempS.Append("<%@ Register Assembly=\"FendeVo.Controls\" Namespace=\"FendeVo.Controls\" TagPrefix=\"mc\" %>\n");
            tempS.Append("<%@ Register Assembly=\"Meta.Web\" Namespace=\"Meta.Web.Controls\" TagPrefix=\"mc\" %>\n");
            tempS.Append("<div class =\"editbar\">\n");
            tempS.Append("    <mc:ResourceButton id=\"ok\" runat=\"server\" resourcename=\"OK\" width=\"80px\"/>");
            tempS.Append("    <mc:ResourceButton id=\"cancel\" runat=\"server\" resourcename=\"Cancel\" width=\"80px\"/>");
            tempS.Append("</div>\n");
            tempS.Append("<div class =\"editor\">\n");
            tempS.Append(" <table>\n");
            PropertyInfo[] pros = objType.GetProperties();
            foreach (PropertyInfo item in pros)
            {
                // Read-only properties are skipped; for a type with a writable Title and a
                // read-only Id, only one row is made, with ids lit_Title and Title.
                if (item.CanWrite)
                {
                    tempS.Append("  <tr>\n");
                    tempS.Append("    <td>\n");
                    tempS.Append("        <mc:resourceliteral id=\"lit_" + item.Name + "\" runat=\"server\" resourcename=\"" + item.Name + "\"/>\n");
                    tempS.Append("    </td>\n");
                    tempS.Append("    <td>\n");
                    tempS.Append("        <mc:MetaTextBox id=\"" + item.Name + "\" runat=\"server\" MaxLength=\"50\"/>\n");
                    tempS.Append("    </td>\n");
                    tempS.Append("  </tr>\n");
                }
            }
            tempS.Append(" </table>\n");
            tempS.Append("</div>\n");

            return tempS.ToString();
        }
    }
}

/*
 * Generates ASP.NET user-control markup for editing an object. The markup registers two control
 * tag prefixes, then places a table of label and text box rows between two save/cancel button
 * bars. Rows come from reflection over the type's public properties. The content-type editor
 * builder returns an empty string.
 */
#region Using

using System;
using System.Linq;
using System.Text;
using System.Reflection;
using FendeVo.Configuration;
#endregion

namespace FendeVo.Design
{
    /// <summary>
    /// 对象编辑器建造者
    /// </summary>
    public class ObjectEditorBuilder
    {
        /// <summary>
        /// Builds the user control.
        /// </summary>
        /// <param name="objType">Type of the obj.</param>
        public static string BuildUserControl(Type objType)
        {
            StringBuilder s = new StringBuilder();
            s.Append("<%@ Register Assembly=\"FendeVo.Controls\" Namespace=\"FendeVo.Controls\" TagPrefix=\"mc\" %>\n");
            s.Append("<%@ Register Assembly=\"Meta.Web\" Namespace=\"Meta.Web.Controls\" TagPrefix=\"mc\" %>\n");

            s.Append("<div class =\"editbar\">\n");
            s.Append("    <asp:Button id=\"ok\" runat=\"server\" text=\"$cmd_save\" width=\"80px\"/>");
            s.Append("    <asp:Button id=\"cancel\" runat=\"server\" text=\"$cmd_Cancel\" width=\"80px\"/>");
            s.Append("</div>\n");

            s.Append("<div class =\"editor\">\n");
            s.Append(" <table>\n");

            PropertyInfo[] pis = objType.GetProperties();
            foreach (PropertyInfo p in pis)
            {
                // Only writable properties get a row; read-only ones are skipped. A property named
                // Title yields a literal "lit_Title" with text "$cpt_Title" and a text box with id
                // "Title", limited to 50 characters.
                if (p.CanWrite)
                {
                    s.Append("  <tr>\n");
                    s.Append("    <td>\n");
                    s.Append("        <asp:literal id=\"lit_" + p.Name + "\" runat=\"server\" text=\"$cpt_" + p.Name + "\"/>\n");
                    s.Append("    </td>\n");
                    s.Append("    <td>\n");
                    s.Append("        <mc:MetaTextBox id=\"" + p.Name + "\" runat=\"server\" MaxLength=\"50\"/>\n");
                    s.Append("    </td>\n");
                    s.Append("  </tr>\n");
                }
            }


            s.Append(" </table>\n");
            s.Append("</div>\n");

            s.Append("<div class =\"editbar\">\n");
            // The second bar uses ids ok2 and cancel2 because control ids must be unique within
            // one user control.
            s.Append("    <asp:Button id=\"ok2\" runat=\"server\" text=\"$cmd_save\" width=\"80px\"/>");
            s.Append("    <asp:Button id=\"cancel2\" runat=\"server\" text=\"$cmd_Cancel\" width=\"80px\"/>");
            s.Append("</div>\n");

            return s.ToString();
        }

        /// <summary>
        /// Builds the content editor.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static string BuildContentEditor(ContentType type)
        {
            return "";
        }
    }
}

/*
 * Generates ASP.NET user control markup for editing an object of a given type. Save and cancel
 * bars frame a table with one row per writable public property, holding a label literal and a text
 * box found by reflection. BuildContentEditor returns an empty string.
 */
using System;
using System.Text;
using System.Reflection;

namespace Meta.Contents.Design {
	public class ObjectEditorBuilder {
		public static string BuildUserControl(Type objType) {
			StringBuilder sb=new StringBuilder();
			sb.Append("<%@ Register Assembly=\"Meta.Contents.Controls\" Namespace=\"Meta.Contents.Controls\" TagPrefix=\"mc\" %>\n");
			sb.Append("<%@ Register Assembly=\"Meta.Web\" Namespace=\"Meta.Web.Controls\" TagPrefix=\"mc\" %>\n");
			sb.Append("<div class =\"editbar\">\n");
			// These button lines end without a newline, so both buttons of a bar share one output
			// line.
			sb.Append("    <asp:Button id=\"ok\" runat=\"server\" text=\"$cmd_save\" width=\"80px\"/>");
			sb.Append("    <asp:Button id=\"cancel\" runat=\"server\" text=\"$cmd_Cancel\" width=\"80px\"/>");
			sb.Append("</div>\n");
			sb.Append("<div class =\"editor\">\n");
			sb.Append(" <table>\n");
			// GetProperties returns public properties only, and read-only ones are skipped; each
			// id comes from the property name, e.g. Title yields lit_Title labelled $cpt_Title and
			// a text box Title limited to 50 characters.
			PropertyInfo[] pis=objType.GetProperties();
			foreach(PropertyInfo pi in pis) {
				if(pi.CanWrite) {
					sb.Append("  <tr>\n");
					sb.Append("    <td>\n");
					sb.Append("        <asp:literal id=\"lit_"+pi.Name+"\" runat=\"server\" text=\"$cpt_"+pi.Name+"\"/>\n");
					sb.Append("    </td>\n");
					sb.Append("    <td>\n");
					sb.Append("        <mc:MetaTextBox id=\""+pi.Name+"\" runat=\"server\" MaxLength=\"50\"/>\n");
					sb.Append("    </td>\n");
					sb.Append("  </tr>\n");
				}
			}
			sb.Append(" </table>\n");
			sb.Append("</div>\n");
			sb.Append("<div class =\"editbar\">\n");
			sb.Append("    <asp:Button id=\"ok2\" runat=\"server\" text=\"$cmd_save\" width=\"80px\"/>");
			sb.Append("    <asp:Button id=\"cancel2\" runat=\"server\" text=\"$cmd_Cancel\" width=\"80px\"/>");
			sb.Append("</div>\n");
			return sb.ToString();
		}

		public static string BuildContentEditor(PluginItem type) {
			return "";
		}
	}
}

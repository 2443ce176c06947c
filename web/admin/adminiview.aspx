<%@ Page Language="C#" Inherits="Meta.Member.AdminIntentView" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<mc:MetaDataView ID="view" runat="server" FormatString="<p>{Subject} {Consignee} {Address} {Tel} {Body}</p><table>{FieldsHtml}</table>" />
<asp:TextBox ID="remark" runat="server" />
<asp:CheckBox ID="flag" runat="server" />
<asp:Button ID="ok" runat="server" Text="ok" />
<asp:Button ID="cancel" runat="server" Text="cancel" />
</form>
</body>
</html>

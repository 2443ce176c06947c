<%@ Page Language="C#" Inherits="Meta.Member.IntentView" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mc:MetaDataView ID="view" runat="server" FormatString="<p>{Subject} {Consignee} {Address} {Tel} {Body}</p><table>{FieldsHtml}</table>" />
<asp:TextBox ID="remark" runat="server" />
<asp:CheckBox ID="flag" runat="server" />
<asp:Button ID="ok" runat="server" Text="ok" />
<asp:Button ID="cancel" runat="server" Text="cancel" />
</form></body></html>

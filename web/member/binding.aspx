<%@ Page Language="C#" Inherits="Meta.Member.Binding" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>mobile</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<table>
<tr id="mymob" runat="server"><td><asp:Label ID="mym" runat="server" /></td></tr>
<tr id="sendc" runat="server"><td><asp:TextBox ID="mob" runat="server" /><asp:Button ID="send" runat="server" Text="send" /></td></tr>
<tr id="valic" runat="server"><td><asp:TextBox ID="code" runat="server" /><asp:Button ID="ok" runat="server" Text="ok" /><asp:Button ID="send2" runat="server" Text="again" /></td></tr>
</table>
</form></body></html>

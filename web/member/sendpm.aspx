<%@ Page Language="C#" Inherits="Meta.Member.Sendpm" %>
<html><head runat="server"><title>message</title></head><body>
<form runat="server">
<asp:TextBox ID="txtUser" runat="server" />
<asp:TextBox ID="txtTitle" runat="server" />
<asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" />
<asp:Button ID="ok" runat="server" Text="send" /><asp:Label ID="info" runat="server" />
</form></body></html>

<%@ Page Language="C#" Inherits="Meta.Member.BoardReply" %>
<html><head runat="server"><title>reply</title></head><body>
<form runat="server">
<asp:Literal ID="litBody" runat="server" />
<asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" />
<asp:Button ID="btOk" runat="server" Text="ok" />
</form></body></html>

<%@ Page Language="C#" Inherits="Meta.Member.GetPassword" %>
<html><head runat="server"><title>password</title></head><body>
<form runat="server">
<asp:Panel ID="panUser" runat="server">
<asp:TextBox ID="txtUsername" runat="server" />
<asp:TextBox ID="txtEmial" runat="server" />
<asp:Button ID="btEmail" runat="server" Text="send" />
</asp:Panel>
<asp:Panel ID="panQues" runat="server"><asp:Button ID="btUsername" runat="server" Text="next" /></asp:Panel>
<asp:Panel ID="panOk" runat="server">sent</asp:Panel>
</form></body></html>

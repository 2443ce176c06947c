<%@ Page Language="C#" Inherits="Meta.Member.ResetPassword" %>
<html><head runat="server"><title>reset</title></head><body>
<form runat="server">
<asp:TextBox ID="txtUser" runat="server" />
<asp:TextBox ID="txtNew" runat="server" TextMode="Password" />
<asp:RegularExpressionValidator ID="pe" runat="server" ControlToValidate="txtNew" />
<asp:TextBox ID="txtRnew" runat="server" TextMode="Password" />
<asp:Button ID="btOk" runat="server" Text="ok" />
</form></body></html>

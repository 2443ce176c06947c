<%@ Page Language="C#" Inherits="Meta.Web.UI.AdminPassword" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="info" runat="server" /><br />
新密码 <asp:TextBox ID="txtNew" runat="server" TextMode="Password" /><br />
确认密码 <asp:TextBox ID="txtNewr" runat="server" TextMode="Password" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Meta.Web.UI.AttachLink" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="url" runat="server" /><asp:Button ID="ok" runat="server" Text="确定" /><asp:Label ID="error" runat="server" />
</form>
</body>
</html>

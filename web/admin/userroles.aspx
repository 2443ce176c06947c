<%@ Page Language="C#" Inherits="Meta.Web.UI.UserRoles" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="info" runat="server" /><br />
<ui:RoleCheckBoxList ID="rolelist" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" />
<asp:Button ID="cancel" runat="server" Text="取消" />
</form>
</body>
</html>

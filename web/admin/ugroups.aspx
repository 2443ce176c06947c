<%@ Page Language="C#" Inherits="Meta.Web.UI.UserGroupSelector" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:UserGroupDropDownList ID="groups" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" />
</form>
</body>
</html>

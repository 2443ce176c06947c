<%@ Page Language="C#" Inherits="Meta.Web.UI.ChangeField" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<asp:DropDownList ID="fields" runat="server" /> <asp:TextBox ID="cvalue" runat="server" /> <asp:TextBox ID="reg" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" />
</form>
</body>
</html>

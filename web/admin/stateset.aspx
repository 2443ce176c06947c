<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<ui:SiteMap ID="sitemap" runat="server" />
<ui:ContentStateList ID="states" runat="server"><ItemTemplate><asp:CheckBox ID="check" runat="server" /> <asp:Label ID="last" runat="server" /> <asp:TextBox ID="hour" runat="server" /><asp:Button ID="btset" runat="server" Text="设置" /><br /></ItemTemplate></ui:ContentStateList>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Meta.Member.AdminIntentList" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<asp:HyperLink ID="viewto" runat="server" />
<asp:GridView ID="gridView" runat="server" />
<mc:Pagination ID="toPage" runat="server" />
</form>
</body>
</html>

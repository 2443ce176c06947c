<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<ui:NoCache ID="nocache" runat="server" />
<ui:NoticeControl ID="notice" runat="server" />
<ui:NoticeControl2 ID="notice2" runat="server" Title="通知 ( {0} )" />
<ui:Backlog ID="backlog" runat="server" />
<ui:StatisticControl ID="statistic" runat="server" />
<ui:SystemControl ID="system" runat="server" />
<ui:MyMenu ID="mymenu" runat="server" />
</form>
</body>
</html>

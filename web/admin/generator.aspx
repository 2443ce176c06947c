<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<ul><ui:GeneratTab ID="tabs" runat="server" /></ul>
<m:AsyncTaskInfo ID="progress" runat="server" InfoStyle="Detailed" />
<ui:Generat ID="generat" runat="server" />
</form>
</body>
</html>

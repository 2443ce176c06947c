<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<ui:Editor ID="editor" runat="server" />
</form>
</body>
</html>

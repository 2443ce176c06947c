<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="app" Namespace="Meta.Platform.Controls" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" />
<script type="text/javascript">var msgBox = { showMsg: function (w, h, m) { this.setMsg(m); }, setMsg: function (m) { document.getElementById('msg').innerHTML = m; }, close: function () { } };</script>
</head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<span id="msg"></span>
<app:InstallControl ID="app" runat="server" />
</form>
</body>
</html>

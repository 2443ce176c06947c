<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" />
<script type="text/javascript">function showgenerator() { frames["mainFrame"].location.href = "generator.aspx"; }</script>
</head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<ui:NoCache ID="nocache" runat="server" />
<ui:ScriptRegist ID="scripts" runat="server" />
<ui:MainMenu ID="menu" runat="server" Target="leftFrame" NavigateUrlFormatString="left.aspx?l={0}" CurrentClass="current" />
<ui:ToolBar ID="toolbar" runat="server" Target="mainFrame" />
<a href="logout.aspx">退出</a>
</form>
<iframe name="leftFrame" src="left.aspx"></iframe>
<iframe name="mainFrame" src="main.aspx"></iframe>
</body>
</html>

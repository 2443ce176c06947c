<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html>
<head><meta charset="utf-8" />
<script type="text/javascript">function showgenerator() { frames["mainFrame"].location.href = "generator.aspx"; }
// A dialog (dialog.js) answers the frame that opened it: parent.popback(...) and top.callback('f(...)') call the
// function of that name in the frame that holds it; parent.bodyreload() shows the main frame's page again.
function popFrame(name) {
    for (var i = 0; i < frames.length; i++)
        try { if (frames[i].name != "popframe" && typeof frames[i][name] == "function") return frames[i]; } catch (e) { }
}
function popback() { var win = popFrame("popback"); if (win) win.popback.apply(win, arguments); hidePopWin(); }
function callback(js) { var win = popFrame(js.split("(")[0]); if (win) win.eval(js); hidePopWin(); }
function bodyreload() { hidePopWin(); frames["mainFrame"].location.href = frames["mainFrame"].location.href; }
</script>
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

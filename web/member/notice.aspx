<%@ Page Language="C#" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>notice</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mm:NoticeView ID="notice" runat="server" FormatString="<h2>{Subject}</h2><div>{Body}</div>" />
</form></body></html>

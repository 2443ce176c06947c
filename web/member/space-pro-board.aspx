<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mc:Pagination ID="topage" runat="server" />
<mm:BoardListControl ID="boards" runat="server" ItemFormatString="<p>{UserName}: {Body} / {Reply} <a href=&quot;boardreply.aspx?id={Id}&quot;>reply</a> <a href=&quot;javascript:_del({Id})&quot;>x</a></p>" />
</form></body></html>

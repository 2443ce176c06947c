<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mc:Pagination ID="topage" runat="server" />
<mm:PmListControl ID="pms" runat="server" ItemFormatString="<p id=&quot;p{Id}&quot;>{SendName}: <a href=&quot;javascript:fun({Id},0,'{IsRead}')&quot;>{Subject}</a> <span id=&quot;s{Id}&quot; style=&quot;display:none&quot;>{Body}</span> <a href=&quot;javascript:fun({Id},1,'{IsRead}')&quot;>x</a></p>" />
</form></body></html>

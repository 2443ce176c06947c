<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mc:Pagination ID="topage" runat="server" />
<mm:PmListControl ID="pms" runat="server" ItemFormatString="<p id=&quot;p{Id}&quot;>{SendName}: {Subject} - {Body}</p>" />
</form></body></html>

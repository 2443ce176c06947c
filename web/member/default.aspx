<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mm:Logo ID="logo" runat="server" />
<mm:Navigate ID="nav" runat="server" ItemFormatString="<a href=&quot;{NavigateUrl}&quot;>{Name}</a> " />
<mm:AppMenu ID="apps" runat="server" />
<mm:WrapBox ID="notices" runat="server" Title="notices"><mm:NoticeList ID="noticelist" runat="server" ParentId="notices" ItemFormatString="<p><a href=&quot;notice.aspx?id={Id}&quot;>{Subject}</a></p>" /></mm:WrapBox>
<mm:Include ID="inc" runat="server" Template="member/main.htm" />
</form></body></html>

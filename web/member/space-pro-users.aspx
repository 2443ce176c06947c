<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mc:Pagination ID="topage" runat="server" />
<mm:UserListControl ID="users" runat="server" ItemFormatString="<p><a href=&quot;view-user-{UserId}x0.aspx&quot;>{UserName}</a></p>" />
</form></body></html>

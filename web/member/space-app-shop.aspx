<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mm:AdminInfo ID="admin" runat="server" />
<mm:ShopControl ID="shop" runat="server" FormatString="<h1>{Subject}</h1><p>{Address} {Tel}</p>" />
<mc:Pagination ID="topage" runat="server" />
<mm:CommentListControl ID="comments" runat="server" ItemFormatString="<p>{UserName}: {Content} <a href=&quot;member/boardreply.aspx?cid={Id}&quot;>reply</a>{reply}</p>" ChildFormatString="<p>{UserName}: {Content}</p>" />
</form></body></html>

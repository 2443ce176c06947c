<%@ Page Language="C#" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mm:Shops ID="shops" runat="server" />
<mm:ShopListControl ID="shoplist" runat="server" ItemFormatString="<p><a href=&quot;javascript:_login({Id})&quot;>{Subject}</a></p>" />
</form></body></html>

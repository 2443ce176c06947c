<%@ Page Language="C#" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mm:GroupDropDownList ID="groups" runat="server" />
<mm:FriendListControl ID="friends" runat="server" ItemFormatString="<p>{FriendName} <a href=&quot;javascript:_delf({FriendId})&quot;>x</a></p>" />
<mm:OnlineFriendListControl ID="online" runat="server" ItemFormatString="<p>{FriendName}</p>" />
</form></body></html>

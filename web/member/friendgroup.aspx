<%@ Page Language="C#" Inherits="Meta.Member.FriendGroup" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>group</title></head><body>
<form runat="server">
<asp:Label ID="username" runat="server" />
<input type="radio" ID="optOld" name="opt" runat="server" /><mm:GroupDropDownList ID="group" runat="server" />
<input type="radio" ID="optNew" name="opt" runat="server" /><asp:TextBox ID="txtGroup" runat="server" />
<asp:Button ID="ok" runat="server" Text="ok" />
</form></body></html>

<%@ Page Language="C#" Inherits="Meta.Member.AddFriend" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>friend</title></head><body>
<form runat="server">
<asp:Label ID="adduser" runat="server" /><asp:TextBox ID="userName" runat="server" />
<input type="radio" ID="optOld" name="opt" runat="server" /><mm:GroupDropDownList ID="group" runat="server" />
<input type="radio" ID="optNew" name="opt" runat="server" /><asp:TextBox ID="txtGroup" runat="server" />
<asp:Button ID="ok" runat="server" Text="ok" /><asp:Label ID="msg" runat="server" />
</form></body></html>

<%@ Page Language="C#" Inherits="Meta.Member.ChangeEmail" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html><head runat="server"><title>email</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<table>
<tr id="vps" runat="server"><td><asp:TextBox ID="password" runat="server" TextMode="Password" /></td></tr>
<tr id="qa" runat="server"><td><ui:DDropDownList ID="q" runat="server" /><asp:TextBox ID="a" runat="server" /></td></tr>
<tr id="email" runat="server"><td><asp:TextBox ID="temail" runat="server" /></td></tr>
</table>
<asp:Button ID="next" runat="server" Text="next" />
</form></body></html>

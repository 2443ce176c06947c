<%@ Page Language="C#" Inherits="Meta.Member.Shopv" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<asp:TextBox ID="txtUser" runat="server" />
<asp:Button ID="add" runat="server" Text="add" />
<asp:CheckBoxList ID="user" runat="server" />
<asp:Button ID="del" runat="server" Text="delete" />
</form></body></html>

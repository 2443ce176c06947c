<%@ Page Language="C#" Inherits="Meta.Member.Login" %>
<%@ Register TagPrefix="m" Namespace="Meta.Member" Assembly="Meta.Member" %>
<html><head runat="server"><title>login</title></head><body>
<form runat="server">
<asp:Panel ID="iptv" runat="server">
<asp:Literal ID="wrongshow" runat="server" />
<asp:TextBox ID="username" runat="server" />
<asp:TextBox ID="password" runat="server" TextMode="Password" />
<asp:TextBox ID="valicode" runat="server" />
<m:Authcode ID="authcode" runat="server" />
<asp:CheckBox ID="autologin" runat="server" />
<asp:CheckBox ID="saveuser" runat="server" />
<asp:Button ID="blogin" runat="server" Text="login" />
</asp:Panel>
<asp:Panel ID="tipv" runat="server" Visible="false">ok</asp:Panel>
</form></body></html>

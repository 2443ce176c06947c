<%@ Page Language="C#" Inherits="Meta.Member.Login" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member" Assembly="Meta.Member" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="wrongshow" runat="server" />
<asp:Panel ID="iptv" runat="server">
<input type="hidden" name="ret" id="ret" value="default.aspx" />
用户名 <asp:TextBox ID="username" runat="server" /><br />
密码 <asp:TextBox ID="password" runat="server" TextMode="Password" /><br />
验证码 <mm:Authcode ID="authcode" runat="server" /><br />
<asp:CheckBox ID="autologin" runat="server" Text="自动登录" />
<asp:CheckBox ID="saveuser" runat="server" Text="记住用户名" /><br />
<asp:Button ID="blogin" runat="server" Text="登录" />
</asp:Panel>
<asp:Panel ID="tipv" runat="server" Visible="false"><a href="default.aspx">进入管理</a></asp:Panel>
</form>
</body>
</html>

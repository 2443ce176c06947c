<%@ Control Language="C#" %>
<h2>管理员</h2>
用户名 <asp:TextBox ID="txtUser" runat="server" /><br />
密码 <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
确认密码 <asp:TextBox ID="txtPasswordconfirm" runat="server" TextMode="Password" /><br />
Email <asp:TextBox ID="txtEmail" runat="server" />

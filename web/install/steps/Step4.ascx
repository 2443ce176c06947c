<%@ Control Language="C#" %>
<h2>数据库</h2>
<asp:Panel ID="db_error" runat="server" Visible="false"><asp:Literal ID="errorText" runat="server" /></asp:Panel>
服务器 <asp:TextBox ID="db_server" runat="server" /><br />
数据库 <asp:TextBox ID="db_name" runat="server" /><br />
用户名 <asp:TextBox ID="db_login" runat="server" /><br />
密码 <asp:TextBox ID="db_password" runat="server" TextMode="Password" /><br />
表前缀 <asp:TextBox ID="txtPrefix" runat="server" />

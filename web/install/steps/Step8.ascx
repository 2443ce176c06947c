<%@ Control Language="C#" %>
<h2>安装完成</h2>
<asp:HyperLink ID="toadmin" runat="server" Text="管理后台" />

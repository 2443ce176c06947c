<%@ Control Language="C#" %>
名称 <asp:TextBox ID="RoleName" runat="server" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

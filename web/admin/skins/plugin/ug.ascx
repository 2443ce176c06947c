<%@ Control Language="C#" %>
名称 <asp:TextBox ID="GroupName" runat="server" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
类型 <asp:TextBox ID="GroupType" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

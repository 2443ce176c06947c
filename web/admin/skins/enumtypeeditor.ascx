<%@ Control Language="C#" %>
代码 <asp:TextBox ID="Code" runat="server" /><br />
名称 <asp:TextBox ID="Name" runat="server" /><br />
<asp:CheckBox ID="HasChild" runat="server" Text="有子项" />
<asp:CheckBox ID="Access" runat="server" Text="控制权限" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />
<asp:Button ID="cancel" runat="server" Text="取消" />

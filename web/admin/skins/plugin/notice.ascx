<%@ Control Language="C#" %>
标题 <asp:TextBox ID="Subject" runat="server" /><br />
颜色 <asp:TextBox ID="Color" runat="server" /><br />
开始 <asp:TextBox ID="BeginDate" runat="server" /><br />
结束 <asp:TextBox ID="EndDate" runat="server" /><br />
用户组 <asp:TextBox ID="GroupId" runat="server" /><br />
内容 <asp:TextBox ID="Body" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

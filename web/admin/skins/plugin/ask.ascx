<%@ Control Language="C#" %>
问题 <asp:TextBox ID="Subject" runat="server" /> 悬赏分 <asp:TextBox ID="Reward" runat="server" /><br />
<asp:TextBox ID="Body" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

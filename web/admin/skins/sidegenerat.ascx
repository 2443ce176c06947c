<%@ Control Language="C#" %>
<asp:GridView ID="gridView" runat="server" />
<asp:CheckBox ID="cbpage" runat="server" Text="模板页" /> <asp:CheckBox ID="cbtask" runat="server" Text="后台任务" /><br />
<asp:Button ID="btindex" runat="server" Text="更新单页" />

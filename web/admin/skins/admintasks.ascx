<%@ Control Language="C#" %>
<asp:Label ID="status" runat="server" />
<asp:Button ID="start" runat="server" Text="启动" /> <asp:Button ID="stop" runat="server" Text="停止" />
<asp:GridView ID="gridView" runat="server" />

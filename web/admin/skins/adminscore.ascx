<%@ Control Language="C#" %>
<asp:GridView ID="gridView" runat="server" />
<asp:Button ID="create" runat="server" Text="添加" /> <asp:Button ID="rate" runat="server" Text="比率" />

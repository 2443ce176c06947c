<%@ Control Language="C#" %>
<asp:GridView ID="gridView" runat="server" />
<asp:TextBox ID="txtCode" runat="server" />
<asp:Button ID="create" runat="server" Text="添加" />
<asp:Button ID="btUp" runat="server" Text="上一级" />
<asp:Button ID="close" runat="server" Text="关闭" />

<%@ Control Language="C#" %>
<asp:GridView ID="gridView" runat="server" />
名称 <asp:TextBox ID="txtName" runat="server" />
长度 <asp:TextBox ID="txtLength" runat="server" />
<asp:Button ID="create" runat="server" Text="添加" />

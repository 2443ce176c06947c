<%@ Control Language="C#" %>
<asp:Button ID="state" runat="server" />
<asp:GridView ID="gridView" runat="server" />
txtName <asp:TextBox ID="txtName" runat="server" /><br />
txtmodule <asp:TextBox ID="txtmodule" runat="server" /><br />
<asp:Button ID="btCreate" runat="server" Text="添加" />

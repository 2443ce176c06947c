<%@ Control Language="C#" %>
<asp:GridView ID="gridView" runat="server" />
<asp:DropDownList ID="idtype" runat="server"><asp:ListItem Value="0">用户组</asp:ListItem><asp:ListItem Value="1">频道</asp:ListItem></asp:DropDownList>
txtID <asp:TextBox ID="txtID" runat="server" /><br />
txtValue <asp:TextBox ID="txtValue" runat="server" /><br />
<asp:Button ID="create" runat="server" Text="添加" />

<%@ Control Language="C#" %>
OrganizationName <asp:TextBox ID="OrganizationName" runat="server" /><br />
OrganizationContact <asp:TextBox ID="OrganizationContact" runat="server" /><br />
OrganizationAddress <asp:TextBox ID="OrganizationAddress" runat="server" /><br />
AdminEmail <asp:TextBox ID="AdminEmail" runat="server" /><br />
AdminMob <asp:TextBox ID="AdminMob" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

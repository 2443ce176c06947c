<%@ Control Language="C#" %>
<asp:CheckBox ID="AllowRegister" runat="server" Text="AllowRegister" /><br />
<asp:CheckBox ID="RegisterApprove" runat="server" Text="RegisterApprove" /><br />
UsernameExpression <asp:TextBox ID="UsernameExpression" runat="server" /><br />
PasswordExpression <asp:TextBox ID="PasswordExpression" runat="server" /><br />
DefaultRegisteUserGroup <asp:TextBox ID="DefaultRegisteUserGroup" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

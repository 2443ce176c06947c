<%@ Control Language="C#" %>
<asp:CheckBox ID="enabled" runat="server" Text="enabled" /><br />
interval <asp:TextBox ID="interval" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /> <asp:Button ID="cancel" runat="server" Text="取消" />

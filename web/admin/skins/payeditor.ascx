<%@ Control Language="C#" %>
name <asp:TextBox ID="name" runat="server" /><br />
type <asp:TextBox ID="type" runat="server" /><br />
imageurl <asp:TextBox ID="imageurl" runat="server" /><br />
comment <asp:TextBox ID="comment" runat="server" /><br />
callapi <asp:TextBox ID="callapi" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /> <asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<asp:Literal ID="approvestate" runat="server" />
<asp:TextBox ID="Name" runat="server" />
<asp:TextBox ID="QQ" runat="server" />
<asp:TextBox ID="Telephone" runat="server" />
<asp:TextBox ID="profile" runat="server" TextMode="MultiLine" />
<asp:Button ID="ok" runat="server" Text="save" />

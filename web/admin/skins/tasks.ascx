<%@ Control Language="C#" %>
<asp:Label ID="info" runat="server" />
<asp:GridView ID="gridView" runat="server" />

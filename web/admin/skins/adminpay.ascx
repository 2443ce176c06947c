<%@ Control Language="C#" %>
<asp:GridView ID="gridView" runat="server" />

<%@ Control Language="C#" %>
<asp:TextBox ID="Subject" runat="server" />
<asp:TextBox ID="Body" runat="server" TextMode="MultiLine" />
<asp:Button ID="ok" runat="server" Text="ok" /><asp:Button ID="cancel" runat="server" Text="cancel" />

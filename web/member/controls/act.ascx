<%@ Control Language="C#" %>
<asp:TextBox ID="Subject" runat="server" />
<asp:TextBox ID="Address" runat="server" />
<asp:TextBox ID="Regsdate" runat="server" />
<asp:TextBox ID="Actdate" runat="server" />
<asp:TextBox ID="Actedate" runat="server" />
<asp:TextBox ID="Body" runat="server" TextMode="MultiLine" />
<asp:Button ID="ok" runat="server" Text="ok" /><asp:Button ID="cancel" runat="server" Text="cancel" />

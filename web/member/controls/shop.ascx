<%@ Control Language="C#" %>
<asp:TextBox ID="Subject" runat="server" />
<asp:TextBox ID="Logo" runat="server" />
<asp:TextBox ID="Images" runat="server" />
<asp:TextBox ID="Address" runat="server" />
<asp:TextBox ID="Region" runat="server" />
<asp:TextBox ID="Tel" runat="server" />
<asp:TextBox ID="Busline" runat="server" />
<asp:TextBox ID="Hours" runat="server" />
<asp:TextBox ID="Service" runat="server" />
<asp:TextBox ID="Website" runat="server" />
<asp:TextBox ID="Mappoint" runat="server" />
<asp:TextBox ID="Discount" runat="server" />
<asp:TextBox ID="Body" runat="server" TextMode="MultiLine" />
<asp:Button ID="ok" runat="server" Text="ok" /><asp:Button ID="cancel" runat="server" Text="cancel" />

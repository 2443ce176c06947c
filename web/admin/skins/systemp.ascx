<%@ Control Language="C#" %>
<asp:DropDownList ID="temps" runat="server" /><br />
名称 <asp:TextBox ID="name" runat="server" />
<asp:CheckBox ID="enabled" runat="server" Text="启用" /><br />
主题 <asp:TextBox ID="subject" runat="server" /><br />
<asp:TextBox ID="body" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

<%@ Control Language="C#" %>
<asp:Literal ID="Name" runat="server" Mode="Encode" /> <asp:Literal ID="CreateDate" runat="server" /> <asp:Literal ID="IPAddress" runat="server" />
<asp:Literal ID="Subject" runat="server" Mode="Encode" />
<asp:Literal ID="Content" runat="server" Mode="Encode" />
<asp:Literal ID="FieldsHtml" runat="server" />
<asp:TextBox ID="Reply" runat="server" TextMode="MultiLine" />
<asp:CheckBox ID="Display" runat="server" />
<asp:TextBox ID="State" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
Synonyms <asp:TextBox ID="Synonyms" runat="server" /><br />
Wordfilter <asp:TextBox ID="Wordfilter" runat="server" /><br />
SmiliesPath <asp:TextBox ID="SmiliesPath" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

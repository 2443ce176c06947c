<%@ Control Language="C#" %>
SmtpServer <asp:TextBox ID="SmtpServer" runat="server" /><br />
SmtpPort <asp:TextBox ID="SmtpPort" runat="server" /><br />
SmtpUserName <asp:TextBox ID="SmtpUserName" runat="server" /><br />
SmtpPassword <asp:TextBox ID="SmtpPassword" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

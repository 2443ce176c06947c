<%@ Control Language="C#" %>
<asp:HyperLink ID="aTitle" runat="server" />
<asp:Panel ID="applist" runat="server" />
<asp:FileUpload ID="upload" runat="server" />
<asp:TextBox ID="txtPath" runat="server" />
<asp:HiddenField ID="txtfile" runat="server" />
<asp:Button ID="install" runat="server" Text="安装" />

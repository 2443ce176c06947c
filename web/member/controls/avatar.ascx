<%@ Control Language="C#" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<table><tr>
<td id="up" runat="server"><asp:ImageButton ID="ologo" runat="server" /><asp:FileUpload ID="fileUpload" runat="server" /><asp:Button ID="upload" runat="server" Text="upload" /></td>
<td id="img" runat="server"><mm:ImageCropper ID="avatar" runat="server" /><asp:Button ID="crop" runat="server" Text="crop" /></td>
</tr></table>

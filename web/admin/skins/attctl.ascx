<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:Label ID="fileName" runat="server" /><asp:Label ID="spanButtonPlaceholder" runat="server" />
<asp:Panel ID="divFileProgressContainer" runat="server" />
<asp:HiddenField ID="valueid" runat="server" /><asp:Button ID="del" runat="server" Text="删除" /><asp:Button ID="url" runat="server" Text="链接" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:ConfigControl ID="config" runat="server" AcceptButton="ok" />
<asp:Button ID="ok" runat="server" Text="确定" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:NavigateDropDownList ID="channels" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" />

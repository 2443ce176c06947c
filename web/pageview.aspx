<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:PageView ID="view" runat="server" />

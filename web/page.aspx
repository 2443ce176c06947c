<%@ Page Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:TemplatePageRender ID="page" runat="server" />

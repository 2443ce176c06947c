<%@ Page Language="C#" Inherits="Meta.Web.UI.IndexPage" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:PageRender ID="index" runat="server" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ul><asp:Literal ID="links" runat="server" /></ul>
<asp:GridView ID="gridView" runat="server" />
<ui:TopicListMenu ID="conmenu" runat="server" />
<m:Pagination ID="toPage" runat="server" />

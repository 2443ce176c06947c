<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<ul><asp:Literal ID="tabs" runat="server" /></ul>
<asp:Panel ID="searchPanel" runat="server">
<ui:UserGroupDropDownList ID="groups" runat="server" AutoPostBack="true" />
<asp:TextBox ID="txtuser" runat="server" />
<asp:Button ID="search" runat="server" Text="搜索" />
</asp:Panel>
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="toPage" runat="server" />
<asp:Button ID="allow" runat="server" Text="通过" />
<asp:Button ID="deny" runat="server" Text="锁定" />
<asp:Button ID="delete" runat="server" Text="删除" />
<asp:Button ID="transfer" runat="server" Text="转移" />

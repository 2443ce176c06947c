<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<asp:HyperLink ID="create" runat="server" Text="新建" />
<asp:HyperLink ID="find" runat="server" Text="查找" />
<asp:Panel ID="adminpanel" runat="server">
<ui:DDropDownList ID="ddlist" runat="server" />
<asp:Button ID="search" runat="server" Text="查看" />
<asp:HyperLink ID="adminenum" runat="server" Text="管理分类" />
</asp:Panel>
<ui:MGridView ID="gridView" runat="server" />
<m:Pagination ID="topage" runat="server" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ul><asp:Literal ID="indexs" runat="server" /><asp:Literal ID="admin" runat="server" /></ul>
<asp:HyperLink ID="edit" runat="server" Text="设置" />
<asp:Panel ID="searchpanel" runat="server">
<ui:ContentTypeSelect ID="contenttypes" runat="server" /> <asp:TextBox ID="txtKey" runat="server" />
<asp:CheckBox ID="getdate" runat="server" Text="日期" /> <m:DropDownCalendar ID="begindate" runat="server" /> <m:DropDownCalendar ID="enddate" runat="server" />
<asp:Button ID="search" runat="server" Text="搜索" />
</asp:Panel>
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="toPage" runat="server" />
<asp:Button ID="delete" runat="server" Text="删除" /><asp:Button ID="allow" runat="server" Text="审核" />

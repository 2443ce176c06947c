<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ul><asp:Literal ID="slink0" runat="server" /><asp:Literal ID="slink1" runat="server" /><asp:Literal ID="slink2" runat="server" /><asp:Literal ID="slink3" runat="server" /><asp:Literal ID="slink4" runat="server" /></ul>
<asp:Panel ID="myc" runat="server"><ui:MyContentType ID="cts" runat="server" /> <asp:TextBox ID="txtKey" runat="server" /> <asp:Button ID="search" runat="server" Text="搜索" />
<asp:PlaceHolder ID="addli" runat="server"><asp:HyperLink ID="addlink" runat="server" Text="添加" /></asp:PlaceHolder></asp:Panel>
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="toPage" runat="server" />
<asp:Button ID="delete" runat="server" Text="删除" /><asp:Button ID="btSpecial" runat="server" Text="专题" />
<asp:Panel ID="app" runat="server"><asp:TextBox ID="comment" runat="server" /><asp:Button ID="allow" runat="server" Text="通过" /><asp:Button ID="deny" runat="server" Text="拒绝" /></asp:Panel>

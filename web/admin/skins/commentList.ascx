<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ul><asp:Literal ID="tab" runat="server" /></ul>
<asp:GridView ID="gridView" runat="server" />
<ui:CommentListMenu ID="conmenu" runat="server" />
<m:Pagination ID="toPage" runat="server" />
<asp:Button ID="delete" runat="server" Text="删除" /><asp:Button ID="btAllow" runat="server" Text="通过" /><asp:Button ID="back" runat="server" Text="返回" /><asp:Button ID="btUp" runat="server" Text="上级" />
<asp:Panel ID="rebox" runat="server"><asp:TextBox ID="txtbody" runat="server" TextMode="MultiLine" /><m:Menulayer ID="insface" runat="server" /><asp:Button ID="btpost" runat="server" Text="回复" /></asp:Panel>

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<m:MapPathbar ID="mappath" runat="server" />
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="toPage" runat="server" />
<asp:CheckBox ID="cbchilds" runat="server" Text="子专题" Checked="true" /> <asp:CheckBox ID="cbtask" runat="server" Text="后台任务" /><br />
<asp:Button ID="btindex" runat="server" Text="更新专题" />

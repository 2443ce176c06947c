<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="topage" runat="server" />
<asp:Button ID="btUp" runat="server" Text="上级" />
<asp:Button ID="btSortorder" runat="server" Text="排序" />
<asp:Button ID="btCreate" runat="server" Text="新建" />
<asp:Button ID="export" runat="server" Text="导出" />
<asp:FileUpload ID="upload" runat="server" /><asp:Button ID="input" runat="server" Text="导入" />

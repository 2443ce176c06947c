<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<asp:HyperLink ID="back" runat="server" Text="返回" />
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="topage" runat="server" />
<asp:Button ID="create" runat="server" Text="生成" /> <asp:Button ID="send" runat="server" Text="全部通知" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<h2><asp:Literal ID="title" runat="server" /></h2>
<asp:Literal ID="groups" runat="server" />
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="topage" runat="server" />

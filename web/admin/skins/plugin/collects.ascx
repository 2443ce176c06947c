<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<asp:FileUpload ID="uploadfile" runat="server" /><asp:Button ID="upload" runat="server" Text="导入" />
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="topage" runat="server" />

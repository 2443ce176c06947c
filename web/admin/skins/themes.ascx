<%@ Control Language="C#" %>
<asp:HyperLink ID="deftheme" runat="server" Text="默认主题的模板" />
<asp:GridView ID="gridView" runat="server" />
<asp:TextBox ID="code" runat="server" />
<asp:Button ID="create" runat="server" Text="新建" />
<asp:FileUpload ID="uploadfile" runat="server" />
<asp:Button ID="upload" runat="server" Text="上传" />
<asp:Button ID="search" runat="server" Text="扫描" />

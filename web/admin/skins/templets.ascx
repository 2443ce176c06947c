<%@ Control Language="C#" %>
<h2><asp:Literal ID="theme" runat="server" /></h2>
<ul><asp:Literal ID="sorts" runat="server" /></ul>
<asp:GridView ID="gridView" runat="server" />
<asp:Button ID="add" runat="server" Text="新建" />
<asp:TextBox ID="extension" runat="server" />
<asp:Button ID="search" runat="server" Text="扫描" />
<asp:TextBox ID="folder" runat="server" />
<asp:Button ID="createfolder" runat="server" Text="新建目录" />
<asp:Button ID="files" runat="server" Text="文件管理" />

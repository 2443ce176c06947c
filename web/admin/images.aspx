<%@ Page Language="C#" Inherits="Meta.Web.UI.ImageFiles" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<asp:ImageButton ID="up" runat="server" /> <input type="text" id="currentFilesFolder" runat="server" /> <input type="text" id="selectFile" runat="server" />
<asp:TextBox ID="txtfolder" runat="server" /><asp:Button ID="createFolder" runat="server" Text="新建文件夹" />
<asp:FileUpload ID="fileupload" runat="server" /><asp:Button ID="upload" runat="server" Text="上传" /><asp:Button ID="delete" runat="server" Text="删除" />
<asp:Literal ID="resultsMessage" runat="server" /><asp:Label ID="gallerymessage" runat="server" />
<asp:Panel ID="galleryPanel" runat="server" />
</form>
</body>
</html>

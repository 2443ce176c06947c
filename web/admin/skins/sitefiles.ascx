<%@ Control Language="C#" %>
<asp:ImageButton ID="up" runat="server" />
<input type="hidden" id="CurrentFilesFolder" runat="server" /><input type="hidden" id="SelectFile" runat="server" />
<asp:TextBox ID="txtfolder" runat="server" /> <input type="button" id="createFolder" value="新建文件夹" onclick="createfolder()" />
<span id="spanButtonPlaceholder"></span><div id="divFileProgressContainer"></div>
<asp:Button ID="Download" runat="server" Text="下载" /> <asp:Button ID="Delete" runat="server" Text="删除" />
<asp:Literal ID="ResultsMessage" runat="server" /> <asp:Label ID="gallerymessage" runat="server" />
<asp:Panel ID="GalleryPanel" runat="server" />

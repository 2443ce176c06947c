<%@ Control Language="C#" %>
名称 <asp:TextBox ID="Subject" runat="server" /><br />
主页 <asp:TextBox ID="HomePage" runat="server" /> 标志文件 <asp:TextBox ID="Logofile" runat="server" /><br />
图片 (附件编号, 逗号分隔) <asp:TextBox ID="Images" runat="server" /><br />
<asp:TextBox ID="Description" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

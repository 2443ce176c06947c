<%@ Control Language="C#" %>
名称 <asp:TextBox ID="Name" runat="server" /><br />
文件名 <asp:TextBox ID="FileName" runat="server" /><br />
静态页 <asp:TextBox ID="StaticPage" runat="server" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
<asp:TextBox ID="Content" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />
<asp:Button ID="cancel" runat="server" Text="取消" />

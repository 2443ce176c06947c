<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
名称 <asp:TextBox ID="ChannelName" runat="server" /><br />
代码 <asp:TextBox ID="ChannelCode" runat="server" /><br />
内容类型 <asp:TextBox ID="ContentType" runat="server" /><br />
栏目模板 <asp:TextBox ID="ChannelTemplate" runat="server" /><br />
内容模板 <asp:TextBox ID="ContentTemplate" runat="server" /><br />
审核 <asp:TextBox ID="Approval" runat="server" /><br />
描述 <asp:TextBox ID="Comment" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

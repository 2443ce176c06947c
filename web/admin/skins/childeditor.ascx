<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
名称 <asp:TextBox ID="Name" runat="server" /><br />
代码 <asp:TextBox ID="Code" runat="server" /><br />
内容类型 <ui:ContentTypeSelect ID="ContentType" runat="server" /><br />
模板 <asp:TextBox ID="Template" runat="server" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
名称 <asp:TextBox ID="Name" runat="server" /><br />
模板 <asp:TextBox ID="Template" runat="server" /><br />
文件名 <asp:TextBox ID="FileName" runat="server" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
内容类型 <ui:ContentTypeSelect ID="ContentType" runat="server" InsertNull="true" /><br />
<asp:HyperLink ID="link" runat="server" Text="编辑内容" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
名称 <asp:TextBox ID="name" runat="server" /><br />
<asp:ListBox ID="sysroles" runat="server" /><asp:Button ID="add" runat="server" Text="&gt;" /><asp:Button ID="rem" runat="server" Text="&lt;" /><asp:ListBox ID="roles" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

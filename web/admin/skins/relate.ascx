<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:ContentTypeList ID="typelist" runat="server" /> <asp:TextBox ID="word" runat="server" /><asp:Button ID="search" runat="server" Text="搜索" /><br />
<asp:ListBox ID="src" runat="server" /><asp:Button ID="btAdd" runat="server" Text="&gt;" /><asp:Button ID="btRem" runat="server" Text="&lt;" /><asp:ListBox ID="des" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

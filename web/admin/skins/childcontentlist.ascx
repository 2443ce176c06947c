<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:GridView ID="gridView" runat="server" />
<asp:Button ID="btUp" runat="server" Text="上级" /><asp:Button ID="btCreate" runat="server" Text="新建" />

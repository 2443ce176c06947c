<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:GridView ID="gridView" runat="server" />
名称 <asp:TextBox ID="paramSrc" runat="server" /> 值 <asp:TextBox ID="paramValue" runat="server" />
<asp:Button ID="btOk" runat="server" Text="添加" /><asp:Button ID="btBack" runat="server" Text="返回" />

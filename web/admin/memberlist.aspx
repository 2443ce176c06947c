<%@ Page Language="C#" Inherits="Meta.Member.MemberList" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<ui:AdminCheck ID="check" runat="server" />
<asp:TextBox ID="word" runat="server" />
<asp:RadioButtonList ID="states" runat="server"><asp:ListItem Value="-1" Text="不限" /><asp:ListItem Value="1" Text="等待审核" /><asp:ListItem Value="2" Text="通过" /><asp:ListItem Value="3" Text="禁止" /></asp:RadioButtonList>
<mm:UserTypeList ID="usertype" runat="server" />
<asp:Button ID="search" runat="server" Text="search" />
<asp:GridView ID="gridView" runat="server" />
<mc:Pagination ID="toPage" runat="server" />
<ui:RecommendsCheckBoxList ID="reIndex" runat="server" TypeCode="recom" />
<asp:Button ID="brec" runat="server" Text="recommend" />
<asp:Button ID="allow" runat="server" Text="allow" />
<asp:Button ID="deny" runat="server" Text="deny" />
<asp:Button ID="build" runat="server" Text="build" />
</form>
</body>
</html>

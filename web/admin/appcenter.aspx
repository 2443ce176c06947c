<%@ Page Language="C#" Inherits="Meta.Member.AppCenter" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<mm:MenuList ID="mlist" runat="server"><ItemTemplate>
<asp:TextBox ID="tit" runat="server" /><asp:TextBox ID="url" runat="server" /><asp:CheckBox ID="eb" runat="server" /><asp:TextBox ID="ug" runat="server" />
<asp:Button ID="ok" runat="server" Text="save" /><asp:Button ID="del" runat="server" Text="delete" />
<mm:GroupList ID="glist" runat="server"><ItemTemplate>
<asp:TextBox ID="tit" runat="server" /><asp:TextBox ID="cd" runat="server" /><asp:CheckBox ID="eb" runat="server" /><asp:TextBox ID="ug" runat="server" />
<asp:Button ID="ok" runat="server" Text="save" /><asp:Button ID="del" runat="server" Text="delete" />
<mm:AppList ID="alist" runat="server"><ItemTemplate>
<asp:Label ID="tit" runat="server" /><asp:Label ID="url" runat="server" /><asp:Label ID="img" runat="server" /><asp:Label ID="cmd" runat="server" /><asp:Label ID="cmdurl" runat="server" /><asp:Label ID="ena" runat="server" /><asp:Label ID="ug" runat="server" />
<asp:LinkButton ID="st" runat="server" /><asp:LinkButton ID="del" runat="server" Text="delete" />
</ItemTemplate></mm:AppList>
<asp:TextBox ID="atit" runat="server" /><asp:TextBox ID="aurl" runat="server" /><asp:TextBox ID="acmd" runat="server" /><asp:TextBox ID="aimg" runat="server" /><asp:TextBox ID="acurl" runat="server" />
<asp:Button ID="aadd" runat="server" Text="add app" />
</ItemTemplate></mm:GroupList>
<asp:TextBox ID="gtit" runat="server" /><asp:TextBox ID="gcd" runat="server" /><asp:Button ID="gadd" runat="server" Text="add group" />
</ItemTemplate></mm:MenuList>
<asp:TextBox ID="mtit" runat="server" /><asp:TextBox ID="murl" runat="server" /><asp:Button ID="madd" runat="server" Text="add menu" />
<mm:NavList ID="nlist" runat="server"><ItemTemplate>
<asp:TextBox ID="tit" runat="server" /><asp:TextBox ID="url" runat="server" /><asp:Button ID="ok" runat="server" Text="save" /><asp:Button ID="del" runat="server" Text="delete" />
</ItemTemplate></mm:NavList>
<asp:TextBox ID="ntit" runat="server" /><asp:TextBox ID="nurl" runat="server" /><asp:Button ID="nadd" runat="server" Text="add navigation" />
<mm:StyleDropDownList ID="theme" runat="server" /><asp:Button ID="themesave" runat="server" Text="save theme" />
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Meta.Member.ConfigEditor" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html><head runat="server"><title>member types</title></head><body>
<form runat="server">
<asp:TextBox ID="uname" runat="server" /> <asp:DropDownList ID="ucode" runat="server" /> <ui:UserGroupDropDownList ID="groups" runat="server" /> <asp:TextBox ID="rootpath" runat="server" /> <asp:CheckBox ID="ureview" runat="server" /> <asp:Button ID="addu" runat="server" Text="add" />
<asp:Repeater ID="list" runat="server"><ItemTemplate>
<p><asp:Label ID="name" runat="server" /> <asp:TextBox ID="uname" runat="server" /> <ui:UserGroupDropDownList ID="ugs" runat="server" /> <asp:TextBox ID="root" runat="server" /> <asp:CheckBox ID="review" runat="server" /> <asp:Button ID="upd" runat="server" Text="update" /> <asp:Button ID="rem" runat="server" Text="remove" /><br />
<asp:CheckBoxList ID="pages" runat="server" /> <asp:Button ID="del" runat="server" Text="delete" /> <asp:TextBox ID="temp" runat="server" /> <asp:TextBox ID="file" runat="server" /> <asp:Button ID="add" runat="server" Text="add" /></p>
</ItemTemplate></asp:Repeater>
</form></body></html>

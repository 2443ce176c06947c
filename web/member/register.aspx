<%@ Page Language="C#" Inherits="Meta.Member.Register" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>register</title></head><body>
<form runat="server">
<asp:Literal ID="wrongshow" runat="server" />
<mm:UserTypeList ID="usertype" runat="server" />
<mm:UserTextBox ID="username" runat="server" />
<mc:FieldValidator ID="fvuser" runat="server" ControlToValidate="username" />
<asp:TextBox ID="password" runat="server" TextMode="Password" />
<mc:FieldValidator ID="fvpass" runat="server" ControlToValidate="password" />
<asp:TextBox ID="password2" runat="server" TextMode="Password" />
<asp:TextBox ID="email" runat="server" />
<asp:TextBox ID="name" runat="server" />
<asp:TextBox ID="mob" runat="server" />
<asp:Button ID="btnreg" runat="server" Text="register" />
</form></body></html>

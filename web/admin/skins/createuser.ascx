<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
用户名 <m:MetaTextBox ID="txtID" runat="server" /><br />
密码 <m:MetaTextBox ID="txtPass" runat="server" TextMode="Password" /><br />
昵称 <asp:TextBox ID="txtNick" runat="server" /><br />
邮箱 <asp:TextBox ID="txtEmail" runat="server" /><br />
类型 <asp:TextBox ID="usertype" runat="server" /><br />
用户组 <ui:UserGroupDropDownList ID="groups" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

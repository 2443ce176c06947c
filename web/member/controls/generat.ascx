<%@ Control Language="C#" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<mm:UserTypeList ID="usertype" runat="server" />
<asp:TextBox ID="start" runat="server" />
<asp:TextBox ID="end" runat="server" />
<asp:Button ID="btg" runat="server" Text="build" />

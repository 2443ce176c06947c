<%@ Page Language="C#" Inherits="Meta.Member.Post" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<ui:NavigateDropDownList ID="selector" runat="server" FromQuery="true" />
<asp:Button ID="ok" runat="server" Text="ok" />
<asp:Literal ID="info" runat="server" />
</form></body></html>

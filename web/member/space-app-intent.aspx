<%@ Page Language="C#" Inherits="Meta.Member.IntentList" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<asp:HyperLink ID="viewto" runat="server" />
<asp:GridView ID="gridView" runat="server" />
<mc:Pagination ID="toPage" runat="server" />
</form></body></html>

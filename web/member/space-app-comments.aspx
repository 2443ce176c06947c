<%@ Page Language="C#" Inherits="Meta.Member.CtComment" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<asp:GridView ID="gridView" runat="server" />
<mc:Pagination ID="toPage" runat="server" />
<asp:Button ID="btBack" runat="server" Text="back" />
</form></body></html>

<%@ Page Language="C#" Inherits="Meta.Member.Contents" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<ul><asp:Literal ID="slink0" runat="server" /><asp:Literal ID="slink1" runat="server" /><asp:Literal ID="slink2" runat="server" /><asp:Literal ID="slink3" runat="server" /></ul>
<asp:HyperLink ID="addlink" runat="server" Text="add" />
<asp:TextBox ID="txtKey" runat="server" />
<asp:Button ID="btSearch" runat="server" Text="search" />
<asp:GridView ID="gridView" runat="server" />
<asp:Button ID="btDelete" runat="server" Text="delete" />
<mc:Pagination ID="toPage" runat="server" />
</form></body></html>

<%@ Page Language="C#" Inherits="Meta.Member.Score" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<asp:DropDownList ID="stype" runat="server"><asp:ListItem Value="-1" /><asp:ListItem Value="0" /><asp:ListItem Value="1" /><asp:ListItem Value="2" /></asp:DropDownList>
<asp:CheckBox ID="getdate" runat="server" />
<mc:DropDownCalendar ID="begindate" runat="server" />
<mc:DropDownCalendar ID="enddate" runat="server" />
<asp:Button ID="search" runat="server" Text="search" />
<asp:GridView ID="gridView" runat="server" />
<mc:Pagination ID="toPage" runat="server" />
<asp:DropDownList ID="ens" runat="server" />
<asp:TextBox ID="sv" runat="server" />
<asp:Button ID="exc" runat="server" Text="exchange" />
</form></body></html>

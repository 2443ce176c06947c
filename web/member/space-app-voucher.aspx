<%@ Page Language="C#" %>
<%@ Register TagPrefix="mm" Namespace="Meta.Member.Controls" Assembly="Meta.Member" %>
<html><head runat="server"><title>member</title></head><body>
<form runat="server">
<mm:Menubar ID="menu" runat="server" />
<mm:Voucher ID="voucher" runat="server" />
<mm:BalanceLog ID="log" runat="server" ItemFormatString="<p>{BsTime} {Amount} {Balance} {Description}</p>" />
</form></body></html>

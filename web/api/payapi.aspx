<%@ Page Language="C#" Inherits="Meta.Web.UI.PayApi" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<html><head runat="server"><title>pay</title></head><body>
<form runat="server">
<asp:Panel ID="selectPay" runat="server">
<ui:PayTypeList ID="payList" runat="server" />
<asp:Button ID="ok" runat="server" Text="pay" />
</asp:Panel>
<asp:Panel ID="showInfo" runat="server" Visible="false"><asp:Literal ID="info" runat="server" /></asp:Panel>
</form></body></html>

<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="mc" Namespace="Meta.Controls" Assembly="Meta" %>
<asp:Label ID="balance" runat="server" />
<ui:PayTypeList ID="payList" runat="server" />
<mc:MetaTextBox ID="amount" runat="server" />
<asp:Button ID="pay" runat="server" Text="pay" />

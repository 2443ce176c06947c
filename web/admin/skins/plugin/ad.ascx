<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:TextBox ID="Name" runat="server" />
<ui:DDropDownList ID="GroupId" runat="server" TypeCode="adgroup" />
<asp:TextBox ID="Description" runat="server" />
<asp:TextBox ID="Width" runat="server" /><asp:TextBox ID="Height" runat="server" />
<asp:TextBox ID="Content" runat="server" TextMode="MultiLine" />
<asp:TextBox ID="NavigateUrl" runat="server" />
<asp:CheckBox ID="Enable" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

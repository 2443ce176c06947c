<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:TextBox ID="Title" runat="server" />
<asp:TextBox ID="Url" runat="server" />
<asp:TextBox ID="ImageUrl" runat="server" />
<asp:TextBox ID="Description" runat="server" TextMode="MultiLine" />
<ui:DDropDownList ID="GroupId" runat="server" TypeCode="linkgroup" />
<asp:TextBox ID="SortOrder" runat="server" />
<asp:CheckBox ID="Enable" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

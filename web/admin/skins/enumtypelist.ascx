<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:GridView ID="gridView" runat="server" />
<ui:EnumTypeListMenu ID="conmenu" runat="server" GridView="gridView" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ui:RoleDropDownList ID="rolelist" runat="server" AppendDataBoundItems="true"><asp:ListItem Value="-1" Text="选择角色" /></ui:RoleDropDownList>
<asp:Button ID="show" runat="server" Text="查看" />
<asp:CheckBox ID="all" runat="server" Text="全选" />
<asp:Panel ID="colcheck" runat="server" />
<asp:DataList ID="list" runat="server" ClientIDMode="AutoID">
<ItemTemplate><asp:CheckBox ID="title" runat="server" /><asp:CheckBoxList ID="permset" runat="server" RepeatDirection="Horizontal" /></ItemTemplate>
</asp:DataList>
<asp:Button ID="ok" runat="server" Text="保存" />

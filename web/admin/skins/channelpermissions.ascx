<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<asp:DataList ID="list" runat="server"><ItemTemplate><asp:Label ID="title" runat="server" /><asp:CheckBoxList ID="permset" runat="server" ClientIDMode="AutoID" /></ItemTemplate></asp:DataList>
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<ui:DDropDownList ID="models" runat="server" TypeCode="property" />
<m:MetaHyperLink ID="manage" runat="server" Text="管理模型" />
<asp:HyperLink ID="create" runat="server" Text="新建字段" />
<asp:GridView ID="gridView" runat="server" />

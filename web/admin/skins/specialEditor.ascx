<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ul><asp:Literal ID="content" runat="server" /></ul>
名称 <asp:TextBox ID="SpecialName" runat="server" /><br />
代码 <asp:TextBox ID="SpecialCode" runat="server" /><br />
栏目 <ui:NavigateDropDownList ID="ChannelId" runat="server" InsertNull="true" /><br />
模板 <asp:TextBox ID="SpecialTemplate" runat="server" /><br />
页面 <asp:TextBox ID="SpecialPage" runat="server" /><br />
描述 <asp:TextBox ID="Description" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

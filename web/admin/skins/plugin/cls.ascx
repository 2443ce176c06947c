<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
标题 <asp:TextBox ID="Subject" runat="server" /><br />
联系人 <asp:TextBox ID="Name" runat="server" /> 电话 <asp:TextBox ID="Tel" runat="server" /> 联系地址 <asp:TextBox ID="Contact" runat="server" /><br />
所在地 <asp:TextBox ID="Region" runat="server" /> 有效期 <asp:TextBox ID="ValidityDate" runat="server" /><br />
<asp:TextBox ID="Body" runat="server" TextMode="MultiLine" /><br />
<ui:ExtendRowEditor ID="extendEditor" runat="server" />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
标题 <asp:TextBox ID="Subject" runat="server" /><br />
标题图片 <asp:TextBox ID="TitleImage" runat="server" /><br />
图片 (附件编号, 逗号分隔) <asp:TextBox ID="Images" runat="server" /><br />
<ui:ExtendRowEditor ID="extendEditor" runat="server" />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

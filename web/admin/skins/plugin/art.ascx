<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
标题 <asp:TextBox ID="Subject" runat="server" /><br />
作者 <asp:TextBox ID="Author" runat="server" /> 来源 <asp:TextBox ID="Source" runat="server" /><br />
标题图片 <asp:TextBox ID="TitleImage" runat="server" /><ui:ImageDialog ID="pick" runat="server" ValueControl="TitleImage" /><br />
附件 <ui:AttachmentControl ID="Attachfiles" runat="server" /><br />
<ui:HtmlEditor ID="Body" runat="server" /><br />
<ui:ExtendRowEditor ID="extendEditor" runat="server" />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

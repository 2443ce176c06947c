<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
名称 <asp:TextBox ID="Subject" runat="server" /><br />
价格 <asp:TextBox ID="Price" runat="server" /> 重量 <asp:TextBox ID="Weight" runat="server" /> 单位 <asp:TextBox ID="Unit" runat="server" /><br />
图片 (附件编号, 逗号分隔) <asp:TextBox ID="Images" runat="server" /> 缩略图 <asp:TextBox ID="Thumbnail" runat="server" /><br />
<asp:TextBox ID="Body" runat="server" TextMode="MultiLine" /><br />
<ui:ExtendRowEditor ID="extendEditor" runat="server" />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
名称 <asp:TextBox ID="Subject" runat="server" /> 货号 <asp:TextBox ID="Code" runat="server" /><br />
价格 <asp:TextBox ID="Price" runat="server" /> 会员价 <asp:TextBox ID="VipPrice" runat="server" /> 单位 <asp:TextBox ID="Unit" runat="server" /><br />
品牌 (品牌编号) <asp:TextBox ID="BrandId" runat="server" /> 有效期 <asp:TextBox ID="ExpiryDate" runat="server" /><br />
图片 (附件编号, 逗号分隔) <asp:TextBox ID="Images" runat="server" /><br />
<asp:TextBox ID="Description" runat="server" TextMode="MultiLine" /><br />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

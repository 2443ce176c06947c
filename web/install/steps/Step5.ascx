<%@ Control Language="C#" %>
<h2>数据</h2>
<asp:Panel ID="db_error" runat="server" Visible="false"><asp:Literal ID="errorText" runat="server" /></asp:Panel>
<asp:Panel ID="select" runat="server" Visible="false">
<asp:RadioButton ID="change" runat="server" GroupName="exists" Text="更换表前缀" /> <asp:TextBox ID="txtPrefix" runat="server" /><br />
<asp:RadioButton ID="del" runat="server" GroupName="exists" Text="删除已有数据" />
</asp:Panel>
<asp:CheckBoxList ID="scriptList" runat="server">
<asp:ListItem Value="base" Selected="True" Text="<b>基础数据</b>" />
<asp:ListItem Value="user" Text="<b>会员中心</b>" />
<asp:ListItem Value="shop" Text="<b>商城</b>" />
</asp:CheckBoxList>

<%@ Control Language="C#" %>
名称 <asp:TextBox ID="ExtendName" runat="server" /><br />
列 <asp:TextBox ID="FieldName" runat="server" /><br />
输入类型 <asp:TextBox ID="InputType" runat="server" /><br />
参数 <asp:TextBox ID="InputParam" runat="server" /><br />
样式 <asp:TextBox ID="InputStyle" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

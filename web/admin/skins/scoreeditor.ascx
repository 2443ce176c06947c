<%@ Control Language="C#" %>
name <asp:TextBox ID="name" runat="server" /><br />
unit <asp:TextBox ID="unit" runat="server" /><br />
rate <asp:TextBox ID="rate" runat="server" /><br />
initial <asp:TextBox ID="initial" runat="server" /><br />
exchange <asp:TextBox ID="exchange" runat="server" /><br />
<asp:DropDownList ID="extend" runat="server"><asp:ListItem>Extend1</asp:ListItem><asp:ListItem>Extend2</asp:ListItem><asp:ListItem>Extend3</asp:ListItem><asp:ListItem>Extend4</asp:ListItem><asp:ListItem>Extend5</asp:ListItem><asp:ListItem>Extend6</asp:ListItem><asp:ListItem>Extend7</asp:ListItem><asp:ListItem>Extend8</asp:ListItem></asp:DropDownList><br />
<asp:Button ID="ok" runat="server" Text="确定" /> <asp:Button ID="cancel" runat="server" Text="取消" />

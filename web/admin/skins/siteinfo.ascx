<%@ Control Language="C#" %>
SiteTitle <asp:TextBox ID="SiteTitle" runat="server" /><br />
KeyWords <asp:TextBox ID="KeyWords" runat="server" /><br />
Description <asp:TextBox ID="Description" runat="server" /><br />
Copyright <asp:TextBox ID="Copyright" runat="server" /><br />
ICP <asp:TextBox ID="ICP" runat="server" /><br />
HomePage <asp:TextBox ID="HomePage" runat="server" /><br />
HomePageTemplate <asp:TextBox ID="HomePageTemplate" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

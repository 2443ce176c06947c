<%@ Control Language="C#" %>
<%@ Register TagPrefix="plugin" Namespace="Meta.Plugin" Assembly="Meta" %>
<asp:TextBox ID="Name" runat="server" />
<asp:TextBox ID="Comment" runat="server" />
<asp:TextBox ID="Source" runat="server" />
<asp:TextBox ID="ContentType" runat="server" />
<asp:TextBox ID="ChannelIds" runat="server" />
<asp:TextBox ID="Listing" runat="server" TextMode="MultiLine" />
<asp:TextBox ID="Pattern" runat="server" TextMode="MultiLine" />
<asp:TextBox ID="ContentPatterns" runat="server" TextMode="MultiLine" />
<asp:TextBox ID="Clear" runat="server" TextMode="MultiLine" />
<asp:TextBox ID="Fields" runat="server" TextMode="MultiLine" />
<plugin:ReplaceOption ID="ReplaceType" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<asp:CheckBox ID="gcontent" runat="server" Text="内容" Checked="true" /> <asp:CheckBox ID="gchannel" runat="server" Text="频道" Checked="true" /> <asp:CheckBox ID="gsp" runat="server" Text="专题" Checked="true" /> <asp:CheckBox ID="gside" runat="server" Text="单页" Checked="true" /> <asp:CheckBox ID="gindex" runat="server" Text="首页" Checked="true" /><br />
<asp:CheckBox ID="cbtop" runat="server" Text="最新" /> <asp:TextBox ID="txtcount" runat="server" Text="20" /><br />
<asp:CheckBox ID="cbsptop" runat="server" Text="最新专题" /> <asp:TextBox ID="txtspcount" runat="server" Text="20" /><br />
<asp:CheckBox ID="cbdate" runat="server" Text="日期" /> <m:DropDownCalendar ID="destart" runat="server" /> <m:DropDownCalendar ID="deend" runat="server" /><br />
<asp:Button ID="btindex" runat="server" Text="更新全站" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<m:MapPathbar ID="mappath" runat="server" />
<asp:GridView ID="gridView" runat="server" />
<asp:CheckBox ID="cbchilds" runat="server" Text="子频道" /> <asp:CheckBox ID="cbsort" runat="server" Text="排序" /> <asp:CheckBox ID="cbtask" runat="server" Text="后台任务" /><br />
<asp:CheckBox ID="cbtop" runat="server" Text="最新" /> <asp:TextBox ID="txtcount" runat="server" Text="20" /><br />
<asp:CheckBox ID="cbdate" runat="server" Text="日期" /> <m:DropDownCalendar ID="destart" runat="server" /> <m:DropDownCalendar ID="deend" runat="server" /><br />
<asp:Button ID="btindex" runat="server" Text="更新列表" /> <asp:Button ID="btcontent" runat="server" Text="更新内容" />

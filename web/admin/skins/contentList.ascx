<%@ Control Language="C#" %>
<%@ Register TagPrefix="m" Namespace="Meta.Controls" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
<ul><asp:Literal ID="admincts" runat="server" /><asp:Literal ID="approval" runat="server" /></ul>
<asp:HyperLink ID="add" runat="server" Text="添加" />
<ui:ContentTypeSelect ID="contenttypes" runat="server" /> <asp:TextBox ID="txtKey" runat="server" /> <asp:TextBox ID="txtUser" runat="server" />
<asp:CheckBox ID="getdate" runat="server" Text="日期" /> <m:DropDownCalendar ID="begindate" runat="server" /> <m:DropDownCalendar ID="enddate" runat="server" />
<asp:Button ID="search" runat="server" Text="搜索" />
<asp:GridView ID="gridView" runat="server" />
<m:Pagination ID="toPage" runat="server" />
<asp:LinkButton ID="delete" runat="server" Text="删除" /> <asp:LinkButton ID="allow" runat="server" Text="审核" /> <asp:LinkButton ID="deny" runat="server" Text="拒绝" />
<asp:LinkButton ID="state" runat="server" Text="取消审核" /> <asp:LinkButton ID="SortOrder" runat="server" Text="置顶" />
<asp:LinkButton ID="btTransfer" runat="server" Text="移动" /> <asp:LinkButton ID="btSpecial" runat="server" Text="专题" />
<asp:CheckBox ID="allows" runat="server" Text="生成" /> <asp:CheckBox ID="buildlist" runat="server" Text="生成列表" />
<asp:Button ID="build" runat="server" Text="生成" /> <asp:Button ID="buildindex" runat="server" Text="重建索引" />
<ui:RecommendButtonList ID="reIndex" runat="server" />
<asp:Button ID="change" runat="server" Text="修改字段" />
<asp:FileUpload ID="upload" runat="server" /><asp:Button ID="input" runat="server" Text="导入" />

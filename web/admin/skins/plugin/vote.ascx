<%@ Control Language="C#" %>
<%@ Register TagPrefix="p" Namespace="Meta.Plugin" Assembly="Meta" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
标题 <asp:TextBox ID="Subject" runat="server" /><br />
选项 (一行一项) <p:VoteListBox ID="Options" runat="server" /><br />
方式 (0 单选, 1 多选) <asp:TextBox ID="Mode" runat="server" /> 截止日期 <asp:TextBox ID="EndDate" runat="server" /><br />
<ui:ExtendRowEditor ID="extendEditor" runat="server" />
<asp:Button ID="ok" runat="server" Text="发布" /><asp:Button ID="cancel" runat="server" Text="取消" />

<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
Name <asp:TextBox ID="Name" runat="server" /><br />
<ui:ScoreDropDownList ID="ScoreName" runat="server" /><br />
<asp:CheckBox ID="Enabled" runat="server" Text="Enabled" /><br />
<ui:ScoreRuleItems ID="rules" runat="server" />
<asp:Button ID="ok" runat="server" Text="确定" /> <asp:Button ID="cancel" runat="server" Text="取消" />

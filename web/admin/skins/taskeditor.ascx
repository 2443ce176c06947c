<%@ Control Language="C#" %>
<%@ Register TagPrefix="ui" Namespace="Meta.Web.UI" Assembly="Meta" %>
name <asp:TextBox ID="name" runat="server" /><br />
tasktype <asp:TextBox ID="tasktype" runat="server" /><br />
<asp:DropDownList ID="taskstyle" runat="server"><asp:ListItem Value="Meta.Contents.EsmgSender, Meta">消息发送</asp:ListItem><asp:ListItem Value="Meta.Contents.AdminContentState, Meta">内容状态</asp:ListItem><asp:ListItem Value="Meta.Contents.IndexGenerator, Meta">首页生成</asp:ListItem><asp:ListItem Value="Meta.Contents.SiteGenerator, Meta">全站生成</asp:ListItem><asp:ListItem Value="Meta.Plugin.CollectTask, Meta">采集</asp:ListItem></asp:DropDownList><br />
<ui:TaskThreadTypeList ID="threadType" runat="server" /><br />
<asp:CheckBox ID="enabled" runat="server" Text="enabled" /><br />
<asp:CheckBox ID="timing" runat="server" Text="timing" /><br />
interval <asp:TextBox ID="interval" runat="server" /><br />
hour <asp:TextBox ID="hour" runat="server" /><br />
minute <asp:TextBox ID="minute" runat="server" /><br />
txtparams <asp:TextBox ID="txtparams" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" /> <asp:Button ID="cancel" runat="server" Text="取消" />

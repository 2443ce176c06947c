<%@ Control Language="C#" %>
path <asp:TextBox ID="path" runat="server" /><br />
<asp:Button ID="backup" runat="server" Text="备份" /> <asp:Button ID="restore" runat="server" Text="恢复" /><br />
<asp:Button ID="start" runat="server" Text="启动监控" /> <asp:Button ID="stop" runat="server" Text="停止监控" /> <asp:Button ID="log" runat="server" Text="监控日志" /><br />
<asp:Label ID="fileName" runat="server" /> <asp:Button ID="download" runat="server" Text="下载日志" /><br />
<asp:TextBox ID="sqltext" runat="server" TextMode="MultiLine" /> <asp:Button ID="sql" runat="server" Text="执行" /><br />
<asp:Button ID="machineKey" runat="server" Text="更新machineKey" />

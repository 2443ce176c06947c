<%@ Control Language="C#" %>
<asp:CheckBox ID="AspxPage" runat="server" Text="AspxPage" /><br />
<asp:CheckBox ID="AbsolutePath" runat="server" Text="AbsolutePath" /><br />
<asp:CheckBox ID="CheckAdminLogin" runat="server" Text="CheckAdminLogin" /><br />
<asp:CheckBox ID="CommentApprove" runat="server" Text="CommentApprove" /><br />
<asp:CheckBox ID="ShowTab" runat="server" Text="ShowTab" /><br />
<asp:CheckBox ID="Openmainpage" runat="server" Text="Openmainpage" /><br />
<asp:CheckBox ID="JobsStart" runat="server" Text="JobsStart" /><br />
<asp:CheckBox ID="Visitlog" runat="server" Text="Visitlog" /><br />
WorkerThreads <asp:TextBox ID="WorkerThreads" runat="server" /><br />
CacheFactor <asp:TextBox ID="CacheFactor" runat="server" /><br />
PageSize <asp:TextBox ID="PageSize" runat="server" /><br />
BuildPageSize <asp:TextBox ID="BuildPageSize" runat="server" /><br />
TaskCallbackInterval <asp:TextBox ID="TaskCallbackInterval" runat="server" /><br />
DataBackupPath <asp:TextBox ID="DataBackupPath" runat="server" /><br />
<asp:Button ID="ok" runat="server" Text="确定" />

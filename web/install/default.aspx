<%@ Page Language="C#" Inherits="Meta.Install.InstallPage" %>
<html>
<head><meta charset="utf-8" /></head>
<body>
<form id="form1" runat="server">
<asp:PlaceHolder ID="place" runat="server" />
<asp:Button ID="btPrevious" runat="server" Text="上一步" />
<asp:Button ID="btNext" runat="server" Text="下一步" />
</form>
</body>
</html>

<%@ Control Language="C#" %>
<asp:RadioButtonList ID="wstu" runat="server"><asp:ListItem Value="1">图片</asp:ListItem><asp:ListItem Value="0">文字</asp:ListItem></asp:RadioButtonList>
<asp:RadioButtonList ID="wpos" runat="server" RepeatColumns="3"><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem></asp:RadioButtonList>
wimage <asp:TextBox ID="wimage" runat="server" /><br />
wtext <asp:TextBox ID="wtext" runat="server" /><br />
wfont <asp:TextBox ID="wfont" runat="server" /><br />
wsize <asp:TextBox ID="wsize" runat="server" /><br />
wtran <asp:TextBox ID="wtran" runat="server" /><br />
watermarkColor <asp:TextBox ID="watermarkColor" runat="server" /><br />
<asp:CheckBox ID="createThumbnail" runat="server" Text="createThumbnail" /><br />
thumbnailWidth <asp:TextBox ID="thumbnailWidth" runat="server" /><br />
thumbnailHeight <asp:TextBox ID="thumbnailHeight" runat="server" /><br />
filepath <asp:TextBox ID="filepath" runat="server" /><br />
filelink <asp:TextBox ID="filelink" runat="server" /><br />
filetypes <asp:TextBox ID="filetypes" runat="server" /><br />
<asp:Button ID="btOk" runat="server" Text="确定" />

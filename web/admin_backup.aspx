<%@ Page Language="C#" Inherits="Article.Admin.Backup"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<asp:Label id="myLabel" runat="server" Visible="false" />
<form id="MyForm" runat="server">
<asp:PlaceHolder id="mdbShow" runat="server">
<table width="600" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>备份</b></td></tr>
<tr><td width="160">数据库备份到</td><td><asp:TextBox id="BackName" runat="server" Columns="40" Text="dvnews_backup.db" /> <asp:Button id="Submit" runat="server" Text="备份数据库" OnClick="Submit_OnClick" /></td></tr>
<tr><td>上传文件备份到（目录）</td><td><asp:TextBox id="BackUploadPath" runat="server" Columns="40" /> <asp:Button id="Submit2" runat="server" Text="备份上传文件" OnClick="Submit2_OnClick" /></td></tr>
</table>
</asp:PlaceHolder>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Admin.FileEdit" ValidateRequest="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<p align="center"><b><asp:Literal id="literalTitle" runat="server" /></b></p>
<p align="center"><asp:TextBox id="Body" runat="server" TextMode="MultiLine" Rows="25" Columns="100" /></p>
<p align="center"><asp:Button id="Submit" runat="server" Text="保存" OnClick="Submit_OnClick" /></p>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
<form method="get" action="admin_fileedit.aspx"><p align="center">文件 <input type="text" name="file"> <input type="submit" value="编辑"></p></form>
</body>
</html>

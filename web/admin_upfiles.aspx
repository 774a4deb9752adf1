<%@ Page Language="C#" Inherits="Article.Admin.Upfiles"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<p align="center">删除 <asp:TextBox id="Days" runat="server" Columns="3" Text="1" /> 天前未使用的临时上传文件 <asp:Button id="Submit" runat="server" Text="删除" OnClick="Submit_Onclick" /> <asp:Label id="msgLabel" runat="server" /></p>
</form>
<asp:Label id="myLabel" runat="server" />
</body>
</html>

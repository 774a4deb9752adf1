<%@ Page Language="C#" Inherits="Article.Admin.ResetNum"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="MyForm" runat="server">
<table width="600" align="center" cellpadding="4"><tr class="title1"><td><b>重新统计</b></td></tr>
<tr><td>重新统计栏目、二级栏目、专题、管理员的新闻数 <asp:Button id="Submit" runat="server" Text="统计新闻" OnClick="Submit_OnClick" /></td></tr>
<tr><td>重新统计会员数 <asp:Button id="Submit1" runat="server" Text="统计会员" OnClick="Submit1_OnClick" /></td></tr></table>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Hx2net" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>hx2net</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<table id="Readme" runat="server" width="600" align="center" cellpadding="6"><tr class="title1"><td><b>数据库转换：hx2net</b></td></tr>
<tr><td>本工具把 HX 新闻系统数据库（config.cs 中 dbname 所指的文件）就地转换为动网新闻.Net：大类、小类、专题、新闻转入新表，管理员密码改为 MD5。请先备份数据库。</td></tr>
<tr><td align="center"><asp:Button id="Submit" runat="server" Text="开始转换" OnClick="Submit_OnClick" /></td></tr></table>
<table id="Over" runat="server" width="600" align="center" cellpadding="6"><tr><td align="center">转换完成！请删除本页面，并检查网站设置。</td></tr></table>
</form>
</body>
</html>

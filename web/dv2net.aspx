<%@ Page Language="C#" Inherits="Article.Dv2net" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>dv2net</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<table id="Readme" runat="server" width="600" align="center" cellpadding="6"><tr class="title1"><td><b>数据库转换：dv2net</b></td></tr>
<tr><td>本工具把动网新闻 ASP 版数据库（config.cs 中 dbname 所指的文件）就地转换为 .Net 版：补充栏目、管理员、新闻的字段，管理员密码改为 MD5，建立新表。请先备份数据库。</td></tr>
<tr><td align="center"><asp:Button id="Submit" runat="server" Text="开始转换" OnClick="Submit_OnClick" /></td></tr></table>
<table id="Over" runat="server" width="600" align="center" cellpadding="6"><tr><td align="center">转换完成！请删除本页面，并检查网站设置。</td></tr></table>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Upgrade" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>Upgrade</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<table id="Readme" runat="server" width="600" align="center" cellpadding="6"><tr class="title1"><td><b>数据库转换：Upgrade</b></td></tr>
<tr><td>本工具把旧版动网新闻.Net 数据库（config.cs 中 dbname 所指的文件）就地升级到本版本：待审新闻移入 article_nc，登记上传文件并删除未被引用的上传文件，建立新表。请先备份数据库和上传目录。</td></tr>
<tr><td align="center"><asp:Button id="Submit" runat="server" Text="开始转换" OnClick="Submit_OnClick" /></td></tr></table>
<table id="Over" runat="server" width="600" align="center" cellpadding="6"><tr><td align="center">转换完成！请删除本页面，并检查网站设置。</td></tr></table>
</form>
</body>
</html>

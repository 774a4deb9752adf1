<%@ Page Language="C#" Inherits="Article.Admin.Top"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<table width="100%" class="title1" cellpadding="8"><tr><td><b><%= myConst.SiteName %> <%= lang["title"] %></b></td>
<td align="right"><a href="default.aspx" target="_blank">网站首页</a> | <a href="admin_login.aspx" target="_top">重新登录</a></td></tr></table>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Admin.Left"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<% if (user.IsAdmin) { %>
<table width="100%" cellpadding="3">
<tr class="title1"><td><b>常用</b></td></tr>
<tr><td><a href="admin_main.aspx" target="main">管理首页</a></td></tr>
<% if (user.Class == 1 || user.Class == 2) { %><tr><td><a href="admin_change.aspx" target="main">修改资料</a></td></tr><% } %>
<tr class="title1"><td><b>新闻</b></td></tr>
<tr><td><a href="admin_article.aspx" target="main">新闻管理</a></td></tr>
<% if (user.HavePopedom(user.Popedom, "addnews")) { %><tr><td><a href="admin_articleAdd.aspx" target="main">添加新闻</a></td></tr><% } %>
<tr><td><a href="admin_newsCheck.aspx" target="main">审核新闻</a></td></tr>
<tr><td><a href="admin_topic.aspx" target="main">专题管理</a></td></tr>
<tr><td><a href="admin_topicAdd.aspx" target="main">添加专题</a></td></tr>
<% if (user.HavePopedom(user.Popedom, "remarks")) { %><tr><td><a href="admin_remark.aspx" target="main">评论管理</a></td></tr><% } %>
<% if (user.Class == 1) { %>
<tr><td><a href="admin_upfiles.aspx" target="main">上传文件</a></td></tr>
<tr class="title1"><td><b>网站</b></td></tr>
<tr><td><a href="admin_class.aspx" target="main">栏目管理</a></td></tr>
<tr><td><a href="admin_nclassAdd.aspx" target="main">添加二级栏目</a></td></tr>
<tr><td><a href="admin_move.aspx" target="main">移动新闻</a></td></tr>
<tr><td><a href="admin_resetNum.aspx" target="main">重新统计</a></td></tr>
<tr><td><a href="admin_config.aspx" target="main">网站设置</a></td></tr>
<tr><td><a href="admin_style.aspx" target="main">风格管理</a></td></tr>
<tr><td><a href="admin_template.aspx" target="main">模板管理</a></td></tr>
<tr><td><a href="admin_templateadd.aspx" target="main">添加模板</a></td></tr>
<tr><td><a href="admin_fileedit.aspx" target="main">编辑文件</a></td></tr>
<tr><td><a href="admin_backup.aspx" target="main">备份</a></td></tr>
<tr class="title1"><td><b>用户</b></td></tr>
<tr><td><a href="admin_user.aspx" target="main">管理员</a></td></tr>
<tr><td><a href="admin_userAdd.aspx" target="main">添加管理员</a></td></tr>
<tr><td><a href="admin_group.aspx" target="main">会员组</a></td></tr>
<tr><td><a href="admin_groupAdd.aspx" target="main">添加会员组</a></td></tr>
<tr><td><a href="admin_member.aspx" target="main">会员管理</a></td></tr>
<tr><td><a href="admin_member_check.aspx" target="main">审核会员</a></td></tr>
<tr><td><a href="admin_memberadd.aspx" target="main">添加会员</a></td></tr>
<% } %>
<% if (user.Class == 1 || user.Class == 2) { %><tr><td><a href="admin_sendmail.aspx" target="main">发送邮件</a></td></tr><% } %>
</table>
<% } %>
</body>
</html>

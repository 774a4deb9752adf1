<%@ Control Language="C#" %>
<% Article.BasePage p = (Article.BasePage)Page; %>
<link rel="stylesheet" type="text/css" href="<%= p.style.Css %>">
<script type="text/javascript" src="js/menu.js"></script>
<table width="100%" cellpadding="4" cellspacing="0" class="title1">
<tr><td><a href="default.aspx"><b><%= p.myConst.SiteName %></b></a></td>
<td align="right"><a href="default.aspx">首页</a> | <a href="search.aspx?type=new">最新新闻</a> | <a href="hot.aspx">热点新闻</a> |
<a href="imgindex.aspx">图片新闻</a> | <a href="topicindex.aspx">专题</a> | <a href="search.aspx">搜索</a> |
<a href="memberreg.aspx">注册</a> | <a href="login.aspx">登录</a> | <a href="membermodify.aspx">修改资料</a> |
<a href="MemberNewsAdd.aspx">投稿</a> | <a href="logout.aspx">退出</a></td></tr>
<tr><td colspan="2" class="tdbg"><% p.ClassList(" | "); %></td></tr>
</table>

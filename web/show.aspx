<%@ Page Language="C#" Inherits="Article.Show" %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title>
<script type="text/javascript">function opennews(id){window.open('show.aspx?id='+id);}</script></head>
<body>
<dv:head runat="server" />
<table width="100%" cellpadding="5"><tr><td><%= StepPath() %></td></tr></table>
<table width="100%" cellpadding="8"><tr><td align="center" class="atitle"><%= Title %></td></tr>
<tr><td align="center" class="gray">作者：<asp:Label id="AuthorLabel" runat="server" /> 来源：<asp:Label id="SourceLabel" runat="server" /> 时间：<asp:Label id="TimeLabel" runat="server" /> 点击：<asp:Label id="HitsLabel" runat="server" /></td></tr>
<tr><td><asp:Label id="BodyLabel" runat="server" /></td></tr>
<tr><td>上一篇：<asp:Literal id="PreviousLink" runat="server" /><br>下一篇：<asp:Literal id="NextLink" runat="server" /></td></tr>
<tr><td><a href="remark.aspx?id=<%= ArticleID %>">发表评论</a> | <a href="mail.aspx">推荐给好友</a> | <a href="list.aspx?cid=<%= classID %>">返回列表</a></td></tr>
<tr class="title1"><td><b>相关新闻</b></td></tr><tr><td><% RelateNews(10,40); %><asp:Label id="RelateLabel" runat="server" /></td></tr>
<tr class="title1"><td><b>最新评论</b></td></tr><tr><td><% Remarks(5,60); %></td></tr></table>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.TopicList" %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title>
<script type="text/javascript">function opennews(id){window.open('show.aspx?id='+id);}</script></head>
<body>
<dv:head runat="server" />
<table width="100%" cellpadding="5"><tr><td><b><asp:Label id="NameLabel" runat="server" /> 专题</b></td></tr><tr><td><% GetList(); %></td></tr></table>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

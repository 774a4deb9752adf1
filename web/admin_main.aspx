<%@ Page Language="C#" Inherits="Article.Admin.Main"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<table width="95%" align="center" cellpadding="5"><tr class="title1"><td><b>欢迎 <%= user.Username %></b></td></tr>
<tr><td><asp:Label id="SysInfo" runat="server" /></td></tr>
<tr class="title1"><td><b>管理员发稿排行</b></td></tr>
<tr><td><asp:DataList id="myDL" runat="server" RepeatColumns="4"><ItemTemplate>
<%# GetName(DataBinder.Eval(Container.DataItem,"username").ToString()) %> (<%# DataBinder.Eval(Container.DataItem,"addnum") %>)
</ItemTemplate></asp:DataList></td></tr>
<tr><td align="center"><asp:Label id="CopyRight" runat="server" /></td></tr></table>
</body>
</html>

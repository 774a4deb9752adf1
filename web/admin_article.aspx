<%@ Page Language="C#" Inherits="Article.Admin.ArticleList"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form method="get" action="admin_article.aspx"><p align="center">搜索 <input type="text" name="keyword"> <select name="where"><option value="title">标题</option><option value="content">内容</option><option value="id">编号</option></select> <input type="submit" value="搜索"></p></form>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="articleid" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnDeleteCommand="MyDataGrid_Delete" OnItemDataBound="MyDataGrid_ItemDataBound" HeaderStyle-CssClass="title1">
<Columns>
	<asp:TemplateColumn><ItemTemplate><%# TitleUrl((string)DataBinder.Eval(Container.DataItem,"title"),(int)DataBinder.Eval(Container.DataItem,"articleid"),(bool)DataBinder.Eval(Container.DataItem,"imgnews"),(bool)DataBinder.Eval(Container.DataItem,"headline"),(int)DataBinder.Eval(Container.DataItem,"classid"),DataBinder.Eval(Container.DataItem,"userid") is int ? (int)DataBinder.Eval(Container.DataItem,"userid") : 0,DataBinder.Eval(Container.DataItem,"permitGroups").ToString()) %></ItemTemplate></asp:TemplateColumn>
	<asp:HyperLinkColumn DataTextField="class" DataNavigateUrlField="classid" DataNavigateUrlFormatString="admin_article.aspx?cid={0}" />
	<asp:ButtonColumn CommandName="Delete" />
</Columns>
</asp:DataGrid>
<p align="center"><asp:Label id="PageList" runat="server" /></p>
</form>
</body>
</html>

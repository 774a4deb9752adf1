<%@ Page Language="C#" Inherits="Article.Admin.Check"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form method="get" action="admin_newsCheck.aspx"><p align="center">搜索 <input type="text" name="keyword"> <select name="where"><option value="title">标题</option><option value="content">内容</option></select> <input type="submit" value="搜索"></p></form>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="articleid" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnDeleteCommand="MyDataGrid_Delete" OnItemCommand="MyDataGrid_Command" HeaderStyle-CssClass="title1">
<Columns>
	<asp:TemplateColumn HeaderText="标题"><ItemTemplate><%# TitleUrl((string)DataBinder.Eval(Container.DataItem,"title"),(int)DataBinder.Eval(Container.DataItem,"articleid"),(bool)DataBinder.Eval(Container.DataItem,"imgnews"),(bool)DataBinder.Eval(Container.DataItem,"headline"),(int)DataBinder.Eval(Container.DataItem,"classid"),(int)DataBinder.Eval(Container.DataItem,"nclassid"),DataBinder.Eval(Container.DataItem,"userid") is int ? (int)DataBinder.Eval(Container.DataItem,"userid") : 0,DataBinder.Eval(Container.DataItem,"permitGroups").ToString()) %></ItemTemplate></asp:TemplateColumn>
	<asp:BoundColumn DataField="class" HeaderText="栏目" />
	<asp:BoundColumn DataField="nclass" HeaderText="二级栏目" />
	<asp:ButtonColumn ButtonType="LinkButton" Text="删除" CommandName="Delete" />
	<asp:ButtonColumn ButtonType="LinkButton" Text="通过" CommandName="Pass" />
</Columns>
</asp:DataGrid>
<p align="center"><asp:Label id="PageList" runat="server" /></p>
</form>
</body>
</html>

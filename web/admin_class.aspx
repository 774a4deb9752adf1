<%@ Page Language="C#" Inherits="Article.Admin.Class"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="classid" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnDeleteCommand="MyDataGrid_Delete" OnItemCommand="MyDataGrid_ItemCommand" HeaderStyle-CssClass="title1">
<Columns>
	<asp:BoundColumn DataField="classid" HeaderText="编号" />
	<asp:BoundColumn DataField="class" HeaderText="栏目" />
	<asp:BoundColumn DataField="articleNum" HeaderText="新闻数" />
	<asp:BoundColumn DataField="imgNewsNum" HeaderText="图片新闻数" />
	<asp:ButtonColumn ButtonType="LinkButton" Text="上移" CommandName="up" />
	<asp:ButtonColumn ButtonType="LinkButton" Text="下移" CommandName="down" />
	<asp:ButtonColumn ButtonType="LinkButton" Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>

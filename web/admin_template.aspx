<%@ Page Language="C#" Inherits="Article.Admin.Template"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<form id="myForm" runat="server">
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="templateID" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnDeleteCommand="MyDataGrid_Delete" OnItemDataBound="MyDataGrid_ItemDataBound" HeaderStyle-CssClass="title1">
<Columns>
	<asp:HyperLinkColumn DataNavigateUrlField="templateID" DataNavigateUrlFormatString="admin_templateadd.aspx?id={0}" />
	<asp:BoundColumn DataField="tName" />
	<asp:TemplateColumn><ItemTemplate><%# GetSortName((string)DataBinder.Eval(Container.DataItem,"tSort")) %></ItemTemplate></asp:TemplateColumn>
	<asp:BoundColumn DataField="tFile" />
	<asp:BoundColumn DataField="tPic" />
	<asp:BoundColumn DataField="tDefault" />
	<asp:HyperLinkColumn DataNavigateUrlField="tFile" DataNavigateUrlFormatString="admin_fileedit.aspx?file={0}" />
	<asp:ButtonColumn CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>

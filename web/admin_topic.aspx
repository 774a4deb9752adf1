<%@ Page Language="C#" Inherits="Article.Admin.Topic"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="topicid" AutoGenerateColumns="false" AllowPaging="true" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnPageIndexChanged="MyDataGrid_Page" OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnUpdateCommand="MyDataGrid_Update" OnDeleteCommand="MyDataGrid_Delete" HeaderStyle-CssClass="title1">
<Columns>
	<asp:BoundColumn DataField="class" HeaderText="栏目" ReadOnly="true" />
	<asp:BoundColumn DataField="topic" HeaderText="专题" />
	<asp:BoundColumn DataField="newsNum" HeaderText="新闻数" ReadOnly="true" />
	<asp:EditCommandColumn EditText="修改" CancelText="取消" UpdateText="更新" />
	<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>

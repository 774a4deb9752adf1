<%@ Page Language="C#" Inherits="Article.Admin.Group"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="id" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnUpdateCommand="MyDataGrid_Update" OnDeleteCommand="MyDataGrid_Delete" HeaderStyle-CssClass="title1">
<Columns>
	<asp:TemplateColumn HeaderText="会员组"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"name") %></ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Groupname" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"name") %>' /></EditItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="备注"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"remarks") %></ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Remarks" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"remarks") %>' /></EditItemTemplate></asp:TemplateColumn>
	<asp:BoundColumn DataField="membernum" HeaderText="会员数" ReadOnly="true" />
	<asp:EditCommandColumn EditText="修改" CancelText="取消" UpdateText="更新" />
	<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>

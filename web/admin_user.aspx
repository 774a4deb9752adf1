<%@ Page Language="C#" Inherits="Article.Admin.User"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="id" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnDeleteCommand="MyDataGrid_Delete" HeaderStyle-CssClass="title1">
<Columns>
	<asp:EditCommandColumn EditText="编辑" CancelText="取消" UpdateText="更新" />
	<asp:TemplateColumn HeaderText="用户名"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"username") %></ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Username" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"username") %>' /></EditItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="密码"><ItemTemplate><%# StringToStar(DataBinder.Eval(Container.DataItem,"password").ToString()) %></ItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="邮箱"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"email") %></ItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="级别（权限）"><ItemTemplate><%# GetPopeLink((int)DataBinder.Eval(Container.DataItem,"id"),(int)DataBinder.Eval(Container.DataItem,"flag")) %>
		<a href="admin_power.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>">栏目权限</a></ItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="备注"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"remarks") %></ItemTemplate></asp:TemplateColumn>
	<asp:BoundColumn DataField="addnum" HeaderText="发稿数" ReadOnly="true" />
	<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>

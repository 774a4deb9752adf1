<%@ Page Language="C#" Inherits="Article.Admin.Member"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<%@ Import Namespace="System.Linq" %>
<form method="get"><p align="center">搜索用户名 <input type="text" name="keyword"><input type="hidden" name="where" value="name"> <input type="submit" value="搜索"></p></form>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<form id="myForm" runat="server">
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="id" AutoGenerateColumns="false" AllowPaging="true" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnEditCommand="MyDataGrid_Edit" OnCancelCommand="MyDataGrid_Cancel" OnUpdateCommand="MyDataGrid_Update" OnDeleteCommand="MyDataGrid_Delete"
	OnItemDataBound="MyDataGrid_ItemDataBound" OnPageIndexChanged="MyDataGrid_Page" HeaderStyle-CssClass="title1">
<Columns>
	<asp:TemplateColumn HeaderText="会员名"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"name") %></ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Membername" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"name") %>' /></EditItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="密码"><ItemTemplate>******</ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Password" runat="server" /></EditItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="邮箱"><ItemTemplate><a href="admin_sendmail.aspx?mailto=<%# DataBinder.Eval(Container.DataItem,"email") %>"><%# DataBinder.Eval(Container.DataItem,"email") %></a></ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Email" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"email") %>' /></EditItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="会员组"><ItemTemplate><%# string.Join(",", DataBinder.Eval(Container.DataItem,"groupid").ToString().Split(',').Where(g => g != "").Select(g => GetGroup(int.Parse(g)))) %></ItemTemplate>
		<EditItemTemplate><asp:DropDownList id="GroupID" runat="server" /></EditItemTemplate></asp:TemplateColumn>
	<asp:TemplateColumn HeaderText="备注"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"remarks") %></ItemTemplate>
		<EditItemTemplate><asp:TextBox id="Remarks" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"remarks") %>' /></EditItemTemplate></asp:TemplateColumn>
	<asp:HyperLinkColumn Text="资料" DataNavigateUrlField="id" DataNavigateUrlFormatString="admin_memberadd.aspx?id={0}" />
	<asp:EditCommandColumn EditText="修改" CancelText="取消" UpdateText="更新" />
	<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>

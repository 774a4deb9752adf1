<%@ Page Language="C#" Inherits="Article.Admin.MemberCheck"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form method="get"><p align="center">搜索用户名 <input type="text" name="keyword"><input type="hidden" name="where" value="name"> <input type="submit" value="搜索"></p></form>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<form id="myForm" runat="server">
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="id" AutoGenerateColumns="false" AllowPaging="true" Width="95%" HorizontalAlign="Center" CellPadding="4"
	OnDeleteCommand="MyDataGrid_Delete" OnPageIndexChanged="MyDataGrid_Page" OnItemCommand="MyDataGrid_Command" OnItemDataBound="MyDataGrid_ItemDataBound" HeaderStyle-CssClass="title1">
<Columns>
	<asp:HyperLinkColumn DataTextField="name" DataNavigateUrlField="id" DataNavigateUrlFormatString="admin_member_ncView.aspx?id={0}" />
	<asp:BoundColumn DataField="email" />
	<asp:BoundColumn DataField="realname" />
	<asp:TemplateColumn><ItemTemplate><%# (bool)DataBinder.Eval(Container.DataItem,"male") ? "男" : "女" %></ItemTemplate></asp:TemplateColumn>
	<asp:BoundColumn DataField="qq" />
	<asp:BoundColumn DataField="city" />
	<asp:BoundColumn DataField="adddate" DataFormatString="{0:yyyy-MM-dd}" />
	<asp:BoundColumn DataField="activecode" />
	<asp:ButtonColumn ButtonType="LinkButton" CommandName="Pass" />
	<asp:ButtonColumn ButtonType="LinkButton" CommandName="Delete" />
</Columns>
</asp:DataGrid>
<asp:PlaceHolder id="phPass" runat="server" Visible="false">
<table width="500" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>审核会员 <asp:Literal id="name" runat="server" /></b></td></tr>
<tr><td width="100">会员组</td><td><asp:CheckBoxList id="cblGroup" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td>备注</td><td><asp:TextBox id="tbRemarks" runat="server" /></td></tr>
<tr><td></td><td><input type="hidden" id="ihID" runat="server"><asp:Button id="btPass" runat="server" Text="通过" OnClick="btPass_Onclick" /></td></tr></table>
</asp:PlaceHolder>
</form>
</body>
</html>

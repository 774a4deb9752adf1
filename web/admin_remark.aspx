<%@ Page Language="C#" Inherits="Article.Admin.Remark"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form method="get" action="admin_remark.aspx"><p align="center"><input type="hidden" name="id" value="<%= articleid %>">搜索 <input type="text" name="keyword"> <select name="where"><option value="body">内容</option><option value="username">用户名</option></select> <input type="submit" value="搜索"></p></form>
<asp:Label id="myLabel" runat="server" />
<form id="myForm" runat="server">
<asp:DataGrid id="MyDataGrid" runat="server" DataKeyField="remarkid" AutoGenerateColumns="false" Width="95%" HorizontalAlign="Center" CellPadding="4" OnDeleteCommand="MyDataGrid_Delete" HeaderStyle-CssClass="title1">
<Columns>
	<asp:BoundColumn DataField="body" HeaderText="评论" />
	<asp:BoundColumn DataField="username" HeaderText="用户名" />
	<asp:BoundColumn DataField="ip" HeaderText="IP" />
	<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
<p align="center"><asp:Label id="PageList" runat="server" /></p>
</form>
</body>
</html>

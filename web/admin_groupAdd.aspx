<%@ Page Language="C#" Inherits="Article.Admin.GroupAdd"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="MyForm" runat="server">
<table width="450" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>添加会员组</b></td></tr>
<tr><td>会员组名</td><td><asp:TextBox id="Groupname" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Groupname" ErrorMessage="请输入组名" /></td></tr>
<tr><td>备注</td><td><asp:TextBox id="Remarks" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="添加" OnClick="Submit_OnClick" /></td></tr></table>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
</body>
</html>

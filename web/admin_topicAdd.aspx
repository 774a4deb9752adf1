<%@ Page Language="C#" Inherits="Article.Admin.TopicAdd"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="MyForm" runat="server">
<table width="450" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>添加专题</b></td></tr>
<tr><td>栏目</td><td><asp:DropDownList id="ClassID" runat="server" /></td></tr>
<tr><td>专题名</td><td><asp:TextBox id="TopicName" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="TopicName" ErrorMessage="请输入专题名" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="添加" OnClick="Submit_OnClick" /></td></tr></table>
</form>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</body>
</html>

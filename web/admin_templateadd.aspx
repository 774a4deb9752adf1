<%@ Page Language="C#" Inherits="Article.Admin.TemplateAdd"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="myForm" runat="server">
<table width="500" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b><asp:Literal id="literalTitle" runat="server" />模板</b></td></tr>
<tr><td width="100">名称</td><td><asp:TextBox id="tName" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tName" ErrorMessage="请输入名称" /></td></tr>
<tr><td>类型</td><td><asp:DropDownList id="tSort" runat="server"><asp:ListItem Value="index" /><asp:ListItem Value="list" /><asp:ListItem Value="show" /></asp:DropDownList></td></tr>
<tr><td>文件</td><td><asp:TextBox id="tFile" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tFile" ErrorMessage="请输入文件" /></td></tr>
<tr><td>图片</td><td><asp:TextBox id="tPic" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="保存" OnClick="Submit_OnClick" /></td></tr></table>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
</body>
</html>

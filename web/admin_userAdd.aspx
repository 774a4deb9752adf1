<%@ Page Language="C#" Inherits="Article.Admin.UserAdd"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="MyForm" runat="server">
<table width="450" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>添加管理员</b></td></tr>
<tr><td>用户名</td><td><asp:TextBox id="Username" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Username" ErrorMessage="请输入用户名" /></td></tr>
<tr><td>密码</td><td><asp:TextBox id="Password" runat="server" TextMode="Password" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Password" ErrorMessage="请输入密码" /></td></tr>
<tr><td>确认密码</td><td><asp:TextBox id="Password1" runat="server" TextMode="Password" /><asp:CompareValidator runat="server" ControlToValidate="Password1" ControlToCompare="Password" ErrorMessage="两次密码不一致" /></td></tr>
<tr><td>级别</td><td><asp:DropDownList id="UserClass" runat="server"><asp:ListItem Value="1">系统管理员</asp:ListItem><asp:ListItem Value="2">新闻管理员</asp:ListItem><asp:ListItem Value="3" Selected="True">新闻录入员</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>邮箱</td><td><asp:TextBox id="Email" runat="server" /></td></tr>
<tr><td>备注</td><td><asp:TextBox id="Remarks" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="添加" OnClick="Submit_OnClick" /></td></tr></table>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
</body>
</html>

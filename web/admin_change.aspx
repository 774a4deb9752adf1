<%@ Page Language="C#" Inherits="Article.Admin.Change"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<table width="450" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>修改资料</b></td></tr>
<tr><td>用户名</td><td><asp:TextBox id="Username" runat="server" /><input type="hidden" id="oldUsername" runat="server"></td></tr>
<tr><td>邮箱</td><td><asp:TextBox id="Email" runat="server" /></td></tr>
<tr><td>新密码</td><td><asp:TextBox id="Password" runat="server" TextMode="Password" />（不修改请留空）</td></tr>
<tr><td>旧密码</td><td><asp:TextBox id="oldPassword" runat="server" TextMode="Password" /><asp:RequiredFieldValidator runat="server" ControlToValidate="oldPassword" ErrorMessage="请输入旧密码" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="修改" OnClick="Submit_OnClick" /></td></tr>
<tr><td colspan="2" align="center"><asp:Label id="myLabel" runat="server" /></td></tr></table>
</form>
</body>
</html>

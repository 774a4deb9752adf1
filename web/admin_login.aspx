<%@ Page Language="C#" Inherits="Article.Admin.Login"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<form runat="server">
<table width="360" align="center" cellpadding="4" style="margin-top:80px"><tr class="title1"><td colspan="2"><b>后台登录</b></td></tr>
<tr><td>用户名</td><td><asp:TextBox id="Username" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Username" ErrorMessage="*" /></td></tr>
<tr><td>密码</td><td><asp:TextBox id="Password" runat="server" TextMode="Password" /><asp:RequiredFieldValidator runat="server" ControlToValidate="Password" ErrorMessage="*" /></td></tr>
<tr><td>验证码</td><td><asp:TextBox id="VerifyCode" runat="server" Columns="6" /> <img src="Verifyimg.aspx" align="absmiddle"><asp:RequiredFieldValidator runat="server" ControlToValidate="VerifyCode" ErrorMessage="*" /></td></tr>
<tr><td></td><td><wb:ClientDateControl id="clientDate" runat="server" /><asp:Button id="Submit" runat="server" OnClick="Submit_OnClick" /></td></tr>
<tr><td colspan="2" align="center"><asp:Label id="Label1" runat="server" ForeColor="red" /></td></tr></table>
</form>
</body>
</html>

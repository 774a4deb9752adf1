<%@ Page Language="C#" Inherits="Article.Admin.SendMail" ValidateRequest="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<form id="myForm" runat="server">
<asp:PlaceHolder id="phForm" runat="server">
<table width="600" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>发送邮件</b></td></tr>
<tr><td width="80">发件人</td><td><asp:TextBox id="tbMailFrom" runat="server" Columns="40" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbMailFrom" ErrorMessage="*" /></td></tr>
<tr><td>收件人</td><td><asp:TextBox id="tbMailTo" runat="server" Columns="40" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbMailTo" ErrorMessage="*" /></td></tr>
<tr><td>抄送</td><td><asp:TextBox id="tbMailCc" runat="server" Columns="40" /></td></tr>
<tr><td>主题</td><td><asp:TextBox id="tbMailSubject" runat="server" Columns="60" /></td></tr>
<tr><td>内容</td><td><wb:WBTB id="MailBody" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="发送" OnClick="Submit_OnClick" /></td></tr></table>
</asp:PlaceHolder>
</form>
</body>
</html>

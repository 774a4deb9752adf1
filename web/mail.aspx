<%@ Page Language="C#" Inherits="Article.Mail"  %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<form id="myForm" runat="server">
<table width="500" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>推荐给好友</b></td></tr>
<tr><td>您的名字</td><td><asp:TextBox id="UserName" runat="server" /></td></tr>
<tr><td>您的邮箱</td><td><asp:TextBox id="MailFrom" runat="server" /></td></tr>
<tr><td>好友邮箱</td><td><asp:TextBox id="MailTo" runat="server" /></td></tr>
<tr><td>抄送（逗号分隔）</td><td><asp:TextBox id="MailCc" runat="server" /></td></tr>
<tr><td></td><td><input type="hidden" id="Url" runat="server"><asp:Button id="Submit" runat="server" OnClick="Submit_OnClick" /></td></tr></table>
</form>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.MemberActive"  %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<form runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:PlaceHolder id="phForm" runat="server">
<table width="400" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>激活会员</b></td></tr>
<tr><td>用户名</td><td><asp:TextBox id="tbName" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbName" ErrorMessage="请输入用户名" /></td></tr>
<tr><td>激活码</td><td><asp:TextBox id="tbActiveCode" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbActiveCode" ErrorMessage="请输入激活码" /></td></tr>
<tr><td></td><td><asp:Button id="btPost" runat="server" Text="激活" OnClick="btPost_Onclick" /></td></tr></table>
</asp:PlaceHolder>
</form>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

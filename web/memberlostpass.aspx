<%@ Page Language="C#" Inherits="Article.MemberLostPass"  %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<form runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<table width="400" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>找回密码</b></td></tr>
<asp:PlaceHolder id="phStep1" runat="server">
<tr><td>用户名</td><td><asp:TextBox id="tbName" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbName" ErrorMessage="请输入用户名" /></td></tr>
<tr><td></td><td><asp:Button id="btStep1" runat="server" Text="下一步" OnClick="btStep1_Onclick" /></td></tr>
</asp:PlaceHolder>
<asp:PlaceHolder id="phStep2" runat="server" Visible="false">
<tr><td>问题</td><td><asp:Literal id="ltQuestion" runat="server" /></td></tr>
<tr><td>答案</td><td><asp:TextBox id="tbAnswer" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbAnswer" ErrorMessage="请输入答案" /></td></tr>
<tr><td></td><td><asp:Button id="btStep2" runat="server" Text="下一步" OnClick="btStep2_Onclick" /></td></tr>
</asp:PlaceHolder>
<asp:PlaceHolder id="phStep3" runat="server" Visible="false">
<tr><td>新密码</td><td><asp:TextBox id="tbNewPass" runat="server" TextMode="Password" /><asp:RequiredFieldValidator runat="server" ControlToValidate="tbNewPass" ErrorMessage="请输入新密码" /></td></tr>
<tr><td></td><td><asp:Button id="btStep3" runat="server" Text="修改密码" OnClick="btStep3_Onclick" /></td></tr>
</asp:PlaceHolder>
</table>
</form>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

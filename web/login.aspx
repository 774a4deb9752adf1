<%@ Page Language="C#" Inherits="Article.Login"  %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<asp:PlaceHolder id="LoginPass" runat="server" Visible="false"><p align="center">登录成功，三秒后返回。</p></asp:PlaceHolder>
<asp:PlaceHolder id="LoginError" runat="server" Visible="false"><p align="center">登录失败，请检查用户名和密码。</p>
<form method="post" action="login.aspx">
<table width="360" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>会员登录</b></td></tr>
<tr><td>用户名</td><td><input type="text" name="memberName"></td></tr>
<tr><td>密码</td><td><input type="password" name="memberPass"></td></tr>
<tr><td>保存</td><td><select name="keepLogin"><option value="">不保存</option><option value="day">一天</option><option value="week">一周</option><option value="month">一月</option><option value="year">一年</option></select></td></tr>
<tr><td></td><td><input type="hidden" name="referer" value="default.aspx"><wb:ClientDateControl id="clientdate" runat="server" /><input type="submit" value="登录"> <a href="memberlostpass.aspx">忘记密码</a> <a href="memberreg.aspx">注册</a></td></tr></table>
</form></asp:PlaceHolder>
<p align="center"><asp:HyperLink id="Referer" runat="server" /><asp:Label id="myLabel" runat="server" /></p>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

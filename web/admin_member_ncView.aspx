<%@ Page Language="C#" Inherits="Article.Admin.MemberNcView"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<table width="500" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>待审核会员</b></td></tr>
<tr><td width="100">用户名</td><td><asp:Literal id="name" runat="server" /></td></tr>
<tr><td>邮箱</td><td><asp:Literal id="email" runat="server" /></td></tr>
<tr><td>QQ</td><td><asp:Literal id="qq" runat="server" /></td></tr>
<tr><td>ICQ</td><td><asp:Literal id="icq" runat="server" /></td></tr>
<tr><td>MSN</td><td><asp:Literal id="msn" runat="server" /></td></tr>
<tr><td>性别</td><td><asp:Literal id="male" runat="server" /></td></tr>
<tr><td>生日</td><td><asp:Literal id="birthday" runat="server" /></td></tr>
<tr><td>血型</td><td><asp:Literal id="bloodtype" runat="server" /></td></tr>
<tr><td>真实姓名</td><td><asp:Literal id="realname" runat="server" /></td></tr>
<tr><td>国家</td><td><asp:Literal id="country" runat="server" /></td></tr>
<tr><td>省份</td><td><asp:Literal id="province" runat="server" /></td></tr>
<tr><td>城市</td><td><asp:Literal id="city" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:Literal id="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><asp:Literal id="address" runat="server" /></td></tr>
<tr><td>邮编</td><td><asp:Literal id="postcode" runat="server" /></td></tr>
<tr><td>职业</td><td><asp:Literal id="job" runat="server" /></td></tr>
<tr><td>学历</td><td><asp:Literal id="edu" runat="server" /></td></tr>
<tr><td>学校</td><td><asp:Literal id="school" runat="server" /></td></tr>
<tr><td colspan="2" align="center"><a href="admin_member_check.aspx">返回</a></td></tr></table>
</body>
</html>

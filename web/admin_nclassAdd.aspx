<%@ Page Language="C#" Inherits="Article.Admin.NclassAdd" ValidateRequest="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="myForm" runat="server">
<table width="600" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b><asp:Literal id="literalTitle" runat="server" Text="添加" />二级栏目</b></td></tr>
<tr><td width="100">所属栏目</td><td><asp:DropDownList id="classID" runat="server" /></td></tr>
<tr><td>名称</td><td><asp:TextBox id="nclassName" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="nclassName" ErrorMessage="请输入名称" /></td></tr>
<tr><td>列表方式</td><td><asp:DropDownList id="listStyle" runat="server" /></td></tr>
<tr><td>风格</td><td><asp:DropDownList id="styleID" runat="server" /></td></tr>
<tr><td>标志</td><td><asp:TextBox id="logo" runat="server" TextMode="MultiLine" Rows="2" Columns="60" /></td></tr>
<tr><td>新闻广告</td><td><asp:TextBox id="newsAd" runat="server" TextMode="MultiLine" Rows="2" Columns="60" /></td></tr>
<tr><td>顶部广告</td><td><asp:TextBox id="headAd" runat="server" TextMode="MultiLine" Rows="2" Columns="60" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="保存" OnClick="Submit_OnClick" /></td></tr></table>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
</body>
</html>

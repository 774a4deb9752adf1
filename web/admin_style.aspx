<%@ Page Language="C#" Inherits="Article.Admin.Style" ValidateRequest="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<table width="95%" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>风格管理</b></td></tr>
<tr><td width="140">选择风格</td><td><asp:RadioButtonList id="allStyle" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="allStyle_CheckedChanged" /></td></tr>
<tr><td>名称</td><td><asp:TextBox id="name" runat="server" /></td></tr>
<tr><td>CSS 文件</td><td><asp:TextBox id="css" runat="server" Columns="40" /></td></tr>
<tr><td>新新闻图标</td><td><asp:TextBox id="picNew1" runat="server" /> <asp:TextBox id="picNew2" runat="server" /> <asp:TextBox id="picNew3" runat="server" /></td></tr>
<tr><td>列表图标</td><td><asp:TextBox id="picBullet" runat="server" /></td></tr>
<tr><td>导航图标</td><td><asp:TextBox id="picNavBullet" runat="server" /></td></tr>
<tr><td>栏目图标</td><td><asp:TextBox id="picVclassBullet" runat="server" /></td></tr>
<tr><td>限会员图标</td><td><asp:TextBox id="picLock" runat="server" /></td></tr>
<tr><td>图片新闻图标</td><td><asp:TextBox id="picImg" runat="server" /></td></tr>
<tr><td>Flash 图标</td><td><asp:TextBox id="picFlash" runat="server" /></td></tr>
<tr><td>下载图标</td><td><asp:TextBox id="picDown" runat="server" /></td></tr>
<tr><td>头条图标</td><td><asp:TextBox id="picHeadline" runat="server" /></td></tr>
<tr><td>更多图标</td><td><asp:TextBox id="picMore" runat="server" /></td></tr>
<tr><td>导航分隔图标</td><td><asp:TextBox id="picNavSeparator" runat="server" /></td></tr>
<tr><td>CSS 内容</td><td><asp:TextBox id="cssBody" runat="server" TextMode="MultiLine" Rows="12" Columns="80" /></td></tr>
<tr><td></td><td><asp:CheckBox id="addNew" runat="server" Text="另存为新风格" /> <asp:Button id="Submit" runat="server" Text="保存" OnClick="Submit_Onclick" /> <asp:Button id="Delete" runat="server" Text="删除" OnClick="Delete_Onclick" /></td></tr>
</table>
</form>
</body>
</html>

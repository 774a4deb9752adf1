<%@ Page Language="C#" Inherits="Article.Admin.Upload"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server" enctype="multipart/form-data">
<table width="95%" align="center" cellpadding="4"><tr class="title1"><td><b>上传文件</b></td></tr>
<tr><td><input type="file" id="myFile" runat="server"></td></tr>
<tr><td><asp:CheckBoxList id="addto" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="img" Selected="True">插入正文</asp:ListItem><asp:ListItem Value="titleimg">作为标题图片</asp:ListItem>
<asp:ListItem Value="down">作为下载</asp:ListItem><asp:ListItem Value="thumbnail">生成缩略图</asp:ListItem></asp:CheckBoxList></td></tr>
<tr><td>说明 <asp:TextBox id="aboutfile" runat="server" /></td></tr>
<tr><td><asp:Button id="Submit" runat="server" Text="上传" OnClick="Submit_OnClick" /></td></tr>
<tr><td><asp:Label id="myLabel" runat="server" /></td></tr></table>
</form>
</body>
</html>

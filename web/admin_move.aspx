<%@ Page Language="C#" Inherits="Article.Admin.Move"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form id="MyForm" runat="server">
<table width="600" align="center" cellpadding="4"><tr class="title1"><td colspan="2"><b>移动新闻</b></td></tr>
<tr><td width="100">从</td><td><asp:DropDownList id="ClassID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ClassID_Change" /> <asp:DropDownList id="NclassID" runat="server" /></td></tr>
<tr><td>移到</td><td><asp:DropDownList id="ToClassID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ToClassID_Change" /> <asp:DropDownList id="ToNclassID" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="移动" OnClick="Submit_OnClick" /></td></tr></table>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Admin.Power"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<script type="text/javascript">
function checkAll(layer) {
	var boxes = layer.getElementsByTagName("input");
	for (var i = 0; i < boxes.length; i++) if (boxes[i].type == "checkbox") boxes[i].checked = !boxes[i].checked;
}
</script>
<table width="95%" align="center" cellpadding="4"><tr class="title1"><td><b><asp:Literal id="Username" runat="server" /></b></td></tr>
<tr><td><asp:Literal id="Content" runat="server" /></td></tr>
<tr><td align="center"><asp:Label id="myLabel" runat="server" /></td></tr></table>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Admin.Popedom"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<script type="text/javascript">
function uncheckChild(container, name) {
	var boxes = container.getElementsByTagName("input");
	for (var i = 0; i < boxes.length; i++) if (boxes[i].name == name) boxes[i].checked = false;
}
</script>
<p><asp:Label id="myLabel" runat="server" /></p>
</body>
</html>

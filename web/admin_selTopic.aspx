<%@ Page Language="C#" Inherits="Article.Admin.SelTopic"  %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<script type="text/javascript">
function pick(id, name) {
	var f = opener.document.forms["<%= HttpUtility.JavaScriptStringEncode(formid) %>"];
	if (f.TopicID) f.TopicID.value = id; else f.topicid.value = id;
	opener.document.getElementById("TopicName").innerHTML = name;
	window.close();
}
</script>
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:DataGrid id="MyDataGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" Width="95%" HorizontalAlign="Center" CellPadding="4" OnPageIndexChanged="MyDataGrid_Page" HeaderStyle-CssClass="title1">
<Columns>
	<asp:TemplateColumn HeaderText="选择专题"><ItemTemplate><a href="javascript:pick(<%# DataBinder.Eval(Container.DataItem,"topicid") %>,'<%# HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode((string)DataBinder.Eval(Container.DataItem,"topic"))) %>')"><%# HttpUtility.HtmlEncode((string)DataBinder.Eval(Container.DataItem,"topic")) %></a></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<p align="center"><a href="javascript:pick(0,'')">不属于专题</a></p>
</form>
</body>
</html>

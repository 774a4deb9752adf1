<%@ Page Language="C#" Inherits="Article.Admin.ArticleEdit" ValidateRequest="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<p align="center">发布者：<asp:Label id="Username" runat="server" /></p>
<script type="text/javascript">
function selTopic() {
	var c = document.getElementById("ClassID");
	window.open("admin_selTopic.aspx?classid=" + c.options[c.selectedIndex].value + "&formid=myForm", "seltopic", "width=420,height=400,scrollbars=yes");
}
function upload() {
	window.open("upload.aspx?formid=myForm&titleimgid=TitleImg&bodyid=Body&uploadid=Upload&ishtml=" + (document.getElementById("Htmlable").checked ? "true" : "false"), "upload", "width=460,height=300");
}
</script>
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<form id="myForm" runat="server">
<input type="hidden" name="topicid" value="<%= Server.HtmlEncode(Request.Form["topicid"] ?? TopicID.ToString()) %>">
<p align="center"><asp:Button id="NoPreview" runat="server" Text="返回修改" Visible="false" OnClick="NoPreview_OnClick" CausesValidation="false" /></p>
<asp:Panel id="mainPanel" runat="server">
<table width="95%" align="center" cellpadding="3">
<tr><td width="90">栏目</td><td><asp:DropDownList id="ClassID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ClassID_Chang" /> <asp:DropDownList id="NClassID" runat="server" /></td></tr>
<tr><td>标题</td><td><input type="text" id="Title" runat="server" size="60"><asp:RequiredFieldValidator runat="server" ControlToValidate="Title" ErrorMessage="请输入标题" /></td></tr>
<tr><td>专题</td><td><span id="TopicName"><%= Topic %></span> <a href="javascript:selTopic()">选择专题</a></td></tr>
<tr><td>关键字</td><td><input type="text" id="Key" runat="server"></td></tr>
<tr><td>作者</td><td><input type="text" id="Author" runat="server"></td></tr>
<tr><td>来源</td><td><input type="text" id="Source" runat="server"></td></tr>
<tr><td>标题图片</td><td><input type="text" id="TitleImg" runat="server" size="40"> <a href="javascript:upload()">上传文件</a><input type="hidden" id="Upload" runat="server"></td></tr>
<tr><td>摘要</td><td><textarea id="Summary" runat="server" rows="3" cols="80"></textarea><asp:CustomValidator runat="server" ControlToValidate="Summary" OnServerValidate="Summary_validation" ErrorMessage="摘要不能超过200字" /></td></tr>
<tr><td>内容</td><td><textarea id="Body" runat="server" rows="18" cols="80"></textarea><asp:RequiredFieldValidator runat="server" ControlToValidate="Body" ErrorMessage="请输入内容" /></td></tr>
<tr><td>选项</td><td><asp:CheckBox id="Htmlable" runat="server" Text="HTML 格式" /> <asp:CheckBox id="Headline" runat="server" Text="头条" /> <asp:CheckBox id="HighLight" runat="server" Text="高亮" /> <asp:CheckBox id="ClearCss" runat="server" Text="清除样式" /></td></tr>
<tr><td>限会员组</td><td><asp:CheckBoxList id="PermitGroups" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="提交" OnClick="Submit_OnClick" /> <asp:Button id="Preview" runat="server" Text="预览" OnClick="Preview_OnClick" CausesValidation="false" /></td></tr>
</table>
</asp:Panel>
</form>
</body>
</html>

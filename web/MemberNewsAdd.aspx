<%@ Page Language="C#" Inherits="Article.MemberNewsAdd" ValidateRequest="false" %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<form id="myForm" runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<p align="center"><asp:Button id="NoPreview" runat="server" Text="返回修改" Visible="false" OnClick="NoPreview_OnClick" CausesValidation="false" /></p>
<asp:Panel id="mainPanel" runat="server">
<table width="700" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>会员投稿</b>（投稿经管理员审核后发布）</td></tr>
<tr><td width="100">栏目</td><td><asp:DropDownList id="ClassID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ClassID_Chang" /> <asp:DropDownList id="NClassID" runat="server" /></td></tr>
<tr><td>标题</td><td><input type="text" id="Title" runat="server" size="60"><asp:RequiredFieldValidator runat="server" ControlToValidate="Title" ErrorMessage="请输入标题" /></td></tr>
<tr><td>专题编号</td><td><input type="text" name="TopicID" value="0" size="5"></td></tr>
<tr><td>关键字</td><td><input type="text" id="Key" runat="server"></td></tr>
<tr><td>作者</td><td><input type="text" id="Author" runat="server"></td></tr>
<tr><td>来源</td><td><input type="text" id="Source" runat="server"></td></tr>
<tr><td>标题图片</td><td><input type="text" id="TitleImg" runat="server" size="40"> <a href="upload.aspx" target="_blank">上传文件</a><input type="hidden" id="Upload" runat="server"></td></tr>
<tr><td>摘要</td><td><textarea id="Summary" runat="server" rows="3" cols="70"></textarea><asp:CustomValidator runat="server" ControlToValidate="Summary" OnServerValidate="Summary_validation" ErrorMessage="摘要不能超过200字" /></td></tr>
<tr><td>内容</td><td><textarea id="Body" runat="server" rows="15" cols="70"></textarea><asp:RequiredFieldValidator runat="server" ControlToValidate="Body" ErrorMessage="请输入内容" /></td></tr>
<tr><td></td><td><asp:CheckBox id="Htmlable" runat="server" Text="HTML 格式" /> <asp:CheckBox id="ClearCss" runat="server" Text="清除样式" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="提交" OnClick="Submit_OnClick" /> <asp:Button id="Preview" runat="server" Text="预览" OnClick="Preview_OnClick" CausesValidation="false" /></td></tr></table>
</asp:Panel>
</form>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

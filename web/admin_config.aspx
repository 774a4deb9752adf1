<%@ Page Language="C#" Inherits="Article.Admin.Config" ValidateRequest="false" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>后台管理</title>
<link rel="stylesheet" type="text/css" href="style/default.css"></head>
<body>
<form runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<table width="95%" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>网站设置</b></td></tr>
<tr><td width="160">网站名称</td><td><asp:TextBox id="siteName" runat="server" Columns="40" /></td></tr>
<tr><td>网站地址</td><td><asp:TextBox id="siteUrl" runat="server" Columns="40" /></td></tr>
<tr><td>站长邮箱</td><td><asp:TextBox id="siteEmail" runat="server" Columns="40" /></td></tr>
<tr><td>网站标志</td><td><asp:TextBox id="logo" runat="server" Columns="40" /></td></tr>
<tr><td>SMTP 服务器</td><td><asp:TextBox id="smtpServer" runat="server" Columns="40" /></td></tr>
<tr><td>SQL 连接</td><td><asp:TextBox id="sqlConn" runat="server" Columns="40" /></td></tr>
<tr><td>每页条数</td><td><asp:TextBox id="pageSize" runat="server" Columns="5" /></td></tr>
<tr><td>最新新闻条数</td><td><asp:TextBox id="bindNum" runat="server" Columns="5" /></td></tr>
<tr><td>上传目录</td><td><asp:TextBox id="uploadPath" runat="server" /></td></tr>
<tr><td>上传类型</td><td><asp:TextBox id="uploadType" runat="server" Columns="40" /></td></tr>
<tr><td>上传大小（KB）</td><td><asp:TextBox id="uploadSize" runat="server" Columns="5" /></td></tr>
<tr><td>图片位置</td><td><asp:DropDownList id="picAlign" runat="server"><asp:ListItem Value="left">左</asp:ListItem><asp:ListItem Value="right">右</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>显示点击数</td><td><asp:DropDownList id="showHits" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>显示新新闻标志</td><td><asp:DropDownList id="showNew" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>新窗口打开新闻</td><td><asp:DropDownList id="openNews" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>列表方式</td><td><asp:DropDownList id="listStyle" runat="server" /></td></tr>
<tr><td>日期格式</td><td><asp:TextBox id="dateFormat" runat="server" /></td></tr>
<tr><td>评论间隔（分钟）</td><td><asp:TextBox id="remarkInterval" runat="server" Columns="5" /></td></tr>
<tr><td>评论过滤词</td><td><asp:TextBox id="remarkHide" runat="server" Columns="40" /></td></tr>
<tr><td>只有会员能评论</td><td><asp:DropDownList id="remarkMemberOnly" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>任何人都能投稿</td><td><asp:DropDownList id="anyoneCanAdd" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>注册需审核</td><td><asp:DropDownList id="memberCheck" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>注册需邮件激活</td><td><asp:DropDownList id="memberRegVerifyMail" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>暂停注册</td><td><asp:DropDownList id="memberRegStop" runat="server"><asp:ListItem Value="true">是</asp:ListItem><asp:ListItem Value="false">否</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>暂停注册说明</td><td><asp:TextBox id="memberRegStopWords" runat="server" Columns="40" /></td></tr>
<tr><td>注册协议</td><td><asp:TextBox id="memberStatement" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></td></tr>
<tr><td>新闻广告</td><td><asp:TextBox id="newsAd" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>顶部广告</td><td><asp:TextBox id="headAd" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>页脚</td><td><asp:TextBox id="footer" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>默认风格</td><td><asp:DropDownList id="styleID" runat="server" /></td></tr>
<tr><td>首页模板</td><td><asp:DropDownList id="templateIndex" runat="server" /></td></tr>
<tr><td>列表模板</td><td><asp:DropDownList id="templateList" runat="server" /></td></tr>
<tr><td>内容模板</td><td><asp:DropDownList id="templateShow" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="保存设置" OnClick="setConst" /> <asp:Button id="Clear" runat="server" Text="清除缓存" OnClick="clearCache" /></td></tr>
</table>
</form>
</body>
</html>

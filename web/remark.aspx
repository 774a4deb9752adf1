<%@ Page Language="C#" Inherits="Article.Remark" %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<table width="100%" cellpadding="5"><tr><td class="atitle">评论：<asp:Literal id="TitleLiteral" runat="server" /></td></tr></table>
<asp:PlaceHolder id="phMsg" runat="server" Visible="false"><p align="center"><asp:Literal id="ltMsg" runat="server" /></p></asp:PlaceHolder>
<table width="100%" cellpadding="5">
<asp:Repeater id="myRepeater" runat="server"><ItemTemplate>
<tr class="title1"><td><img src="pic/face<%# Eval("face") %>.gif"> <%# Eval("username") %> <font class="gray">(<%# Eval("dateandtime") %>)</font></td></tr>
<tr><td><%# Eval("body") %></td></tr>
</ItemTemplate></asp:Repeater>
<tr><td><asp:Literal id="PageLiteral" runat="server" /></td></tr>
</table>
<asp:PlaceHolder id="phMain" runat="server">
<form runat="server">
<table width="100%" cellpadding="5">
<tr><td width="80">用户名</td><td><asp:TextBox id="UserName" runat="server" /></td></tr>
<tr><td>表情</td><td><asp:RadioButtonList id="Face" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="1" Selected="True">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem>
<asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem></asp:RadioButtonList></td></tr>
<tr><td>内容</td><td><asp:TextBox id="Body" runat="server" TextMode="MultiLine" Rows="6" Columns="60" /></td></tr>
<tr><td></td><td><asp:Button id="Submit" runat="server" Text="发表评论" /><wb:ClientDateControl id="clientDate" runat="server" /></td></tr>
</table>
</form>
</asp:PlaceHolder>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

<%@ Page Language="C#" Inherits="Article.Default" %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<table id="NotSupport" runat="server" width="100%"><tr><td>本站需要支持 JavaScript 的浏览器</td></tr></table>
<%= myConst.HeadAd %>
<table width="100%" cellpadding="5" cellspacing="0">
<tr>
<td valign="top" width="25%">
	<table width="100%" cellpadding="3"><tr class="title1"><td><b>栏目导航</b></td></tr><tr><td><% NavList(2); %></td></tr></table>
	<table width="100%" cellpadding="3"><tr class="title1"><td><b>热点新闻</b></td></tr><tr><td><% TopList(0,0,"hot",10,20,false,true,false,false,false); %></td></tr></table>
</td>
<td valign="top">
	<table width="100%" cellpadding="3"><tr class="title1"><td><b>头条新闻</b></td></tr><tr><td><% Headline(5,40); %></td></tr></table>
	<table width="100%" cellpadding="3"><tr class="title1"><td><b>图片头条</b></td></tr><tr><td><% ImgHeadline(4,"horizon",130); %></td></tr></table>
	<table width="100%" cellpadding="3"><tr class="title1"><td><b>图片新闻</b></td></tr><tr><td><% ImgTopList(0,4,4,"left",false,false); %></td></tr></table>
	<table width="100%" cellpadding="3"><tr class="title1"><td><b>最新新闻</b></td></tr><tr><td><% TopList(0,0,"new",10,40,true,false,true,true,false); %></td></tr></table>
	<% BindAllNew(dlAll); %>
	<asp:DataList id="dlAll" runat="server" DataKeyField="classid" OnItemDataBound="dlAll_ItemBound" RepeatColumns="2" Width="100%" ItemStyle-VerticalAlign="Top">
		<ItemTemplate>
			<table width="100%" cellpadding="3"><tr class="title1"><td><b><a href="list.aspx?cid=<%# Eval("classid") %>"><%# Eval("class") %></a></b></td></tr>
			<tr><td>
			<asp:Repeater id="rpClass" runat="server">
				<ItemTemplate>
					<img src="<%# style.PicBullet %>" align="absmiddle"><%# ImgLock(Eval("permitGroups").ToString()!="") %><a href="<%# Eval("aUrl").ToString()!="" ? Eval("aUrl") : "show.aspx?id="+Eval("articleID")+"&cid="+Eval("classid") %>" <%# (bool)Eval("highlight") ? "class=highlight" : "" %>><%# StringLeft(Eval("title").ToString(),40) %></a>
					<font class="gray">(<%# Talradex.Time.Time.FormatTime((DateTime)Eval("dateandtime")) %>)</font><br>
				</ItemTemplate>
			</asp:Repeater>
			</td></tr></table>
		</ItemTemplate>
	</asp:DataList>
</td>
</tr>
</table>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

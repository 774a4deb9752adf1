<%@ Page Language="C#" Inherits="Article.List" %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title>
<script type="text/javascript">function opennews(id){window.open('show.aspx?id='+id);}</script></head>
<body>
<dv:head runat="server" />
<table width="100%" cellpadding="5"><tr><td><%= StepPath() %> &gt; <asp:Label id="NameLabel" runat="server" /></td><td align="right"><% SearchBar(); %></td></tr></table>
<table width="100%" cellpadding="5"><tr>
<td valign="top" width="22%"><%= ClassTree() %><br><b>热点新闻</b><br><% TopList(classID,0,"hot",10,16,false,false,false,false,false); %></td>
<td valign="top"><% GetList(); %>
<% BindAllNew(dlAll); %>
<asp:DataList id="dlAll" runat="server" DataKeyField="classid" OnItemDataBound="dlAll_ItemBound" RepeatColumns="2" Width="100%" ItemStyle-VerticalAlign="Top">
	<ItemTemplate>
		<table width="100%" cellpadding="3"><tr class="title1"><td><b><a href="list.aspx?cid=<%# Eval("classid") %>"><%# Eval("class") %></a></b></td></tr>
		<tr><td><asp:Repeater id="rpClass" runat="server"><ItemTemplate>
			<img src="<%# style.PicBullet %>" align="absmiddle"><a href="<%# Eval("aUrl").ToString()!="" ? Eval("aUrl") : "show.aspx?id="+Eval("articleID")+"&cid="+Eval("classid") %>"><%# StringLeft(Eval("title").ToString(),40) %></a><br>
		</ItemTemplate></asp:Repeater></td></tr></table>
	</ItemTemplate>
</asp:DataList>
</td></tr></table>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

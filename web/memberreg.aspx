<%@ Page Language="C#" Inherits="Article.MemberReg"  %>
<%@ Register TagPrefix="dv" TagName="head" Src="inc/head.ascx" %>
<%@ Register TagPrefix="wb" Namespace="WbControls" Assembly="Article" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title><%= myConst.SiteName %></title></head>
<body>
<dv:head runat="server" />
<form runat="server">
<p align="center"><asp:Label id="myLabel" runat="server" /></p>
<asp:PlaceHolder id="phStatement" runat="server">
<table width="600" align="center" cellpadding="5"><tr class="title1"><td><b>注册协议</b></td></tr>
<tr><td><%= System.IO.File.ReadAllText(Server.MapPath("inc/member_reg_statement.inc"), System.Text.Encoding.GetEncoding(myConst.Charset)) %></td></tr>
<tr><td align="center"><asp:Button id="btAgree" runat="server" OnClick="btAgree_Onclick" CausesValidation="false" /> <asp:Button id="btDisagree" runat="server" CausesValidation="false" /></td></tr></table>
</asp:PlaceHolder>
<asp:PlaceHolder id="phReg" runat="server" Visible="false">
<table width="600" align="center" cellpadding="3"><tr class="title1"><td colspan="2"><b>会员注册</b></td></tr>
<tr><td width="120">用户名</td><td><asp:TextBox id="name" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="name" ErrorMessage="请输入用户名" /></td></tr>
<tr><td>密码</td><td><asp:TextBox id="password" runat="server" TextMode="Password" /><asp:RequiredFieldValidator runat="server" ControlToValidate="password" ErrorMessage="请输入密码" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox id="email" runat="server" /><asp:RequiredFieldValidator runat="server" ControlToValidate="email" ErrorMessage="请输入邮箱" /></td></tr>
<tr><td>密码提示问题</td><td><asp:TextBox id="question" runat="server" /></td></tr>
<tr><td>提示问题答案</td><td><asp:TextBox id="answer" runat="server" /></td></tr>
<tr><td>性别</td><td><asp:RadioButtonList id="male" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Selected="True">男</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem></asp:RadioButtonList></td></tr>
<tr><td>生日</td><td><asp:TextBox id="birthYear" runat="server" Columns="4" />年
<asp:DropDownList id="birthMonth" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem></asp:DropDownList>月
<asp:DropDownList id="birthDay" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>16</asp:ListItem><asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>21</asp:ListItem><asp:ListItem>22</asp:ListItem><asp:ListItem>23</asp:ListItem><asp:ListItem>24</asp:ListItem><asp:ListItem>25</asp:ListItem><asp:ListItem>26</asp:ListItem><asp:ListItem>27</asp:ListItem><asp:ListItem>28</asp:ListItem><asp:ListItem>29</asp:ListItem><asp:ListItem>30</asp:ListItem><asp:ListItem>31</asp:ListItem></asp:DropDownList>日</td></tr>
<tr><td>血型</td><td><asp:DropDownList id="bloodtype" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>A</asp:ListItem><asp:ListItem>B</asp:ListItem><asp:ListItem>AB</asp:ListItem><asp:ListItem>O</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>QQ</td><td><asp:TextBox id="qq" runat="server" /></td></tr>
<tr><td>ICQ</td><td><asp:TextBox id="icq" runat="server" /></td></tr>
<tr><td>MSN</td><td><asp:TextBox id="msn" runat="server" /></td></tr>
<tr><td>真实姓名</td><td><asp:TextBox id="realname" runat="server" /></td></tr>
<tr><td>国家</td><td><asp:TextBox id="country" runat="server" /></td></tr>
<tr><td>省份</td><td><asp:TextBox id="province" runat="server" /></td></tr>
<tr><td>城市</td><td><asp:TextBox id="city" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:TextBox id="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><asp:TextBox id="address" runat="server" /></td></tr>
<tr><td>邮编</td><td><asp:TextBox id="postcode" runat="server" /></td></tr>
<tr><td>职业</td><td><asp:DropDownList id="job" runat="server" /></td></tr>
<tr><td>学历</td><td><asp:DropDownList id="edu" runat="server" /></td></tr>
<tr><td>毕业学校</td><td><asp:TextBox id="school" runat="server" /></td></tr>
<tr><td></td><td><asp:Button id="btReg" runat="server" Text="注册" OnClick="btReg_Onclick" /></td></tr></table>
</asp:PlaceHolder>
</form>
<center><asp:Literal id="CopyRight" runat="server" /></center>
</body>
</html>

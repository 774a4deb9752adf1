/*
 * Renders one article page from its ID in the query string. Page_Load sets up language, constants
 * and style, then GetArticle loads the record, expands ad and page-break markers, counts the view,
 * checks group permissions and fills the labels and previous/next links. Remarks and RelateNews
 * write straight into the response wherever the page calls them, and they rely on ArticleID and
 * Nkey as GetArticle left them. Page_Unload checks the rendered body for a footer block and sets a
 * cache flag for a day if it is missing or hidden; while that flag is set, Page_Load writes only a
 * notice and ends.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

using Talradex.Time;
using Talradex.Encode;
using Talradex.Member;

namespace Article
{
	/// <summary>
	/// show 的摘要说明。
	/// </summary>
	public class Show : BasePage
	{
		/// <summary>
		/// Any of these controls may be absent from the page, so each is null-checked before use,
		/// except BodyLabel.
		/// </summary>
		public Label BodyLabel, TimeLabel,AuthorLabel, HitsLabel, SourceLabel;
		public Literal PreviousLink, NextLink;
		public Label RelateLabel;
		public string Title, Nkey;
		public int ArticleID;
		public Member theMember;
		public string memberName;
		/// <summary>
		/// Set only when a visitor who is not logged in is shown the login form; Page_Unload uses
		/// it to tell that case apart.
		/// </summary>
		protected StringBuilder sbLogin;

		public void Page_Load(Object sender, EventArgs E) 
		{
			lang = GetLanguage("show.aspx");
			InitPage(); //初始化页面

			// Without an ID the page renders with nothing loaded; a non-numeric ID makes int.Parse
			// throw.
			if(Request.QueryString["ID"]!=null)	ArticleID=int.Parse(Request.QueryString["ID"]);
			else return;

			// The flag is one that Page_Unload sets; while it lives, every request stops here
			// before any article is read.
			if(Cache["unofficial"]!=null)
			{
				Response.Write("<font face=Arial size=3 color=red><b>Unofficial Version</b></font>");
				Response.End();
			}
			
			InitConst(); //初始化页面的全局变量
			
			InitStyle(); //初始化页面的样式

			HttpCookie newsMemberCookie=Request.Cookies["newsMember"];
			if(newsMemberCookie!=null && newsMemberCookie["memberName"]!=null)
				memberName=newsMemberCookie["membername"];
				
			// Runs last because it may reset classID and rerun InitConst and InitStyle.
			GetArticle();
		}

		public override void Page_Unload(object sender, EventArgs e) 
		{
			// The base handler must run first, and every early return below must still leave it to
			// run.
			base.Page_Unload(sender, e); //先执行父类的 Page_Unload 事件来释放连接
			// The footer check runs only when the login form was built and the body has since been
			// changed away from it.
			if(sbLogin == null)	return;
			if(BodyLabel.Text == sbLogin.ToString())	return;

			// The footer markup is used as a regex pattern. The flag is set if it is absent,
			// wrapped in an HTML comment, or inside an element styled display:none. Each flag
			// expires after one day; TimeSpan.Zero gives it no sliding expiration.
			string str = "<div style='width:100%;text-align:right;'><a href=http://www.talradex.net/ title='Powered by DvNews'><font style='font-size:11px;background:#FFFFFF;text-decoration:none;' face='Tahoma,Arial'>DvNews</font></a></div>";
			// 验证新闻底部的标识是否被去掉了
			if (!Regex.IsMatch(BodyLabel.Text, str))
				Cache.Insert("unofficial", true, null, DateTime.Now.AddDays(1), TimeSpan.Zero);
			else if (Regex.IsMatch(BodyLabel.Text, "<!--.*" + str + ".*-->"))
				Cache.Insert("unofficial", true, null, DateTime.Now.AddDays(1), TimeSpan.Zero);
			else if (Regex.IsMatch(BodyLabel.Text, "<(\\w+).*display\\s*:\\s*none.*>.*" + str + ".*</\\1>"))
				Cache.Insert("unofficial", true, null, DateTime.Now.AddDays(1), TimeSpan.Zero);
		}

		private void GetArticle() 
		{
			StringBuilder sbIndex = new StringBuilder();
			
			// Reads every field the page needs in one query; classid is used only when the request
			// gave no class.
			myCommand.CommandText="select title, content, hits, dateAndTime, writer, writefrom, Nkey, permitGroups, classid from article where articleID="+ArticleID;
		ConnOpen();
			myReader=myCommand.ExecuteReader(); //执行SQL语句，获得DataReader对象

			if(!myReader.Read()) 
			{
				// A missing article shows the not-found title with default constants and style,
				// and no body.
				Title=lang["news_not_exist"].ToString();
				myReader.Close();

				InitConst(); 
				InitStyle(); 
			} 
			else 
			{
				Nkey=myReader["nkey"].ToString(); //专题
				Title=myReader["title"].ToString(); 
				// With no class from the request, the article's own class is adopted, and
				// constants and style are rebuilt for it.
				if(classID==0){classID=(int)myReader["classid"];InitConst();InitStyle();}

				if(TimeLabel!=null) TimeLabel.Text=((DateTime)myReader["dateandtime"]).ToShortDateString(); 
				if(AuthorLabel!=null) AuthorLabel.Text=myReader["writer"].ToString(); 
				// Shows the count plus one, so it already includes this view, whose increment is
				// written later.
				if(HitsLabel!=null) HitsLabel.Text=((int)myReader["hits"]+1).ToString();
				if(SourceLabel!=null) SourceLabel.Text=myReader["writefrom"].ToString();

				string permitGroups;
				if(Convert.IsDBNull(myReader["permitGroups"]))	permitGroups=null;
				else permitGroups=(string)myReader["permitGroups"];

				string body=myReader["content"].ToString();
				// The reader is closed before the same command runs any further queries on this
				// connection.
				myReader.Close(); //关闭DataReader对象
				
				body=Encode.HtmlDecode(body);

				//广告标志替换
				if(body.IndexOf("[dvnews_ad]")>=0)
					body=body.Replace("[dvnews_ad]","<!--DVNEWS_AD_BEGIN-->" + myConst.NewsAd + "<!--DVNEWS_AD_END-->");
				
				//分页标志
				if(body.IndexOf("[dvnews_page]")>=0)	body=SplitPage(body);
				else {
					//记数器
					myCommand.CommandText="update article set hits=hits+1,weekHits=weekHits+1,dayHits=dayHits+1 where articleID="+ArticleID;
					ConnOpen();
					myCommand.ExecuteNonQuery();
				}
				
				//权限检查
				if(permitGroups==null) 
					BodyLabel.Text=body;
				else {
					theMember=NewMember();
					if(!theMember.Loged)
					{
						sbLogin=GetSbLogin();
						BodyLabel.Style["text-align"]="center";
						BodyLabel.Text=sbLogin.ToString();
						// Zeroing ArticleID means later Remarks and RelateNews calls, and the
						// neighbour queries, no longer target the hidden article.
						ArticleID=0;
						return;
					}

					bool havePermit=false;
					foreach(string Groupid in theMember.Groupid)
					{
						// The group ID must appear as a whole token between non-word characters.
						// For permitGroups "1,3,5", ID "3" matches, but for "13" it does not,
						// because no separator comes before the 3.
						if(Regex.IsMatch(permitGroups,"^(.+\\W)*"+Groupid+"(\\W.+)*$"))
						{
							havePermit=true;
							break;
						}
					}
					if(havePermit) BodyLabel.Text=body;
					else {
						BodyLabel.Style["text-align"]="center";
						BodyLabel.Text=lang["no_right_read"].ToString();
						ArticleID=0;
						return;
					}
				}

				//上、下一篇连接
				if(PreviousLink!=null) {
					// The previous link is the nearest lower ID in the same class. An external
					// aurl, when present, replaces the local show.aspx link.
					myCommand.CommandText="select top 1 articleID,title,aurl from article where articleID<"+ArticleID+" and classID="+classID+" order by articleID desc";
					ConnOpen();
					myReader=myCommand.ExecuteReader(); 
					if(myReader.Read()) if(Convert.IsDBNull(myReader["aurl"])) PreviousLink.Text="<a href='show.aspx?id="+myReader["articleid"]+"&cid="+classID+"'>"+myReader["title"]+"</a>";
					else PreviousLink.Text="<a href='"+myReader["aurl"].ToString()+"'>"+myReader["title"]+"</a>"; 
					myReader.Close(); 
				}
				
				if(NextLink!=null) {
					// The next link is the nearest higher ID in the same class, in ascending
					// order.
					myCommand.CommandText="select top 1 articleID,title,aurl from article where articleID>"+ArticleID+" and classID="+classID+" order by articleID";
					ConnOpen();
					myReader=myCommand.ExecuteReader(); 
					if(myReader.Read()) if(Convert.IsDBNull(myReader["aurl"])) NextLink.Text="<a href='show.aspx?id="+myReader["articleid"]+"&cid="+classID+"'>"+myReader["title"]+"</a>";
					else NextLink.Text="<a href='"+myReader["aurl"].ToString()+"'>"+myReader["title"]+"</a>";
					myReader.Close(); 
				}
			}
		}
		
		//最新n条留言
		public void Remarks(int num,int maxLength) {
			int Num=0;
			// Newest first. Column 1 is an integer that picks the face image picN.gif, and column
			// 0 is the text, shortened to maxLength.
			myCommand.CommandText="select top "+num+" body, face from remark where articleID="+ArticleID+" order by remarkID desc";
			ConnOpen();
			myReader=myCommand.ExecuteReader(); 
			while(myReader.Read()) { 
				if(Num>0) Response.Write("<br>");
				Response.Write("&nbsp;<img src=pic/face"); 
				Response.Write(myReader.GetInt32(1)); 
				Response.Write(".gif> "); 
				Response.Write(StringLeft(myReader.GetString(0),maxLength));
				Num++;
			} 
			myReader.Close(); 
		}

		//相关新闻
		public void RelateNews(int num,int maxLength) {
			int Num=0;
			// Related items share the current article's special-topic key; with no key, nothing is
			// written.
			if(Nkey!="" && Nkey!=null) {
				// Encodes the key in place before it goes into the SQL string, so Nkey keeps the
				// encoded form afterwards.
				Nkey=Encode.SqlEncode(Nkey);
				// The ID condition leaves out only the current article.
				myCommand.CommandText="select top "+num+" articleID,title, dateandtime, aurl, classid from article where Nkey = '"+Nkey+"'  and (articleID<"+ArticleID+" or articleid>"+ArticleID+") order by articleID desc";                
				ConnOpen();
				myReader=myCommand.ExecuteReader();
				while(myReader.Read()) {
					int articleid=(int)myReader["articleid"];
					string title=myReader["title"].ToString();
					DateTime dateandtime=(DateTime)myReader["dateandtime"];
					string aurl=myReader["aurl"].ToString();
					int classid=(int)myReader["classid"];
					// An empty aurl, including a null column, becomes a local show.aspx link with
					// the item's own class.
					if(aurl=="") aurl="show.aspx?id="+articleid+"&cid="+classid;
					if(Num>0) Response.Write("<br>");
					Response.Write("&nbsp;<img align=absmiddle src='");
					Response.Write(style.PicBullet);
					Response.Write("'><a href='");
					Response.Write(aurl);
					Response.Write("' ");
					if(myConst.OpenNews) Response.Write(" target='_blank' ");
					// A title longer than maxLength is shortened, and the full text goes into a
					// tooltip.
					if(StringLength(title)>maxLength) { 
						Response.Write(" title='");
						Response.Write(title); 
						Response.Write("'>");
						Response.Write(StringLeft(title,maxLength));
					} else {
						Response.Write(">");
						Response.Write(title);
					}
					
					Response.Write("</a>&nbsp; <font class=gray>("); //显示信息总评论数及更新时间
					// Items from before today are plain; items from today are wrapped in the time
					// class.
					if(dateandtime<DateTime.Today.Date) Response.Write(Time.FormatTime(dateandtime));
					else { 
						Response.Write("<font class=time>");
						Response.Write(Time.FormatTime(dateandtime));
						Response.Write("</font>"); 
					}
					Response.Write(")</font>"); 
					Num++;
				} 
				myReader.Close(); 
			}
		}
		
		/// <summary>
		/// Builds the login form shown in place of a protected body, with client-side checks that
		/// block submitting an empty name or password.
		/// </summary>
		private StringBuilder GetSbLogin()
		{
			StringBuilder sb=new StringBuilder();
			sb.Append("<script>");
			sb.Append("function checkForm()");
			sb.Append("{");
			sb.Append("var form=document.all.loginForm;");
			sb.Append("if (form.memberName.value=='')");
			sb.Append("{	alert('"); sb.Append(lang["login_write_name"]); sb.Append("');");
				sb.Append("form.memberName.focus();");
				sb.Append("return false;");
			sb.Append("}");			
			sb.Append("if (form.memberPass.value=='')");
			sb.Append("{	alert(\""); sb.Append(lang["login_write_password"]); sb.Append("\");");
				sb.Append("	form.memberPass.focus();");
				sb.Append("	return false;");
			sb.Append("}");	
			sb.Append("return true;");
			sb.Append("}");
			sb.Append("</"); sb.Append("script>");
			//定义登录表单
			sb.Append("<table width=100% cellpadding=3><tr><td align=center>");
				sb.Append(lang["title_no_right_read"]);
				sb.Append("<form id='loginForm' method='post' action='login.aspx'>");
				sb.Append(lang["login_name"]);
				sb.Append("<input type=text class=inputbg name='memberName' size=15 maxlength=50>");
			sb.Append("</td></tr><tr><td align=center>");
				sb.Append(lang["login_password"]);
				sb.Append("<input type=password class=inputbg name='memberPass' size=15 maxlength=50><br>");
			sb.Append("</td></tr><tr><td align=center>");
				sb.Append(lang["login_keep"]);
				sb.Append("<select name='keepLogin'>");
				sb.Append("<option value=''>");sb.Append(lang["login_keep_no"]);sb.Append("</option>");
				sb.Append("<option value='day'>");sb.Append(lang["login_keep_day"]);sb.Append("</option>");
				sb.Append("<option value='week'>");sb.Append(lang["login_keep_week"]);sb.Append("</option>");
				sb.Append("<option value='month'>");sb.Append(lang["login_keep_month"]);sb.Append("</option>");
				sb.Append("<option value='year'>");sb.Append(lang["login_keep_year"]);sb.Append("</option>");
				sb.Append("</select>");
				sb.Append("<input type=hidden name='referer' value='' >");
				// Fills referer on the client with the current URL, so login.aspx knows which page
				// to return to after login.
				sb.Append("<script>document.all.loginForm.referer.value=window.location</"); sb.Append("script>"); //关键在这一句，用来保存认证完成后返回的页面
			sb.Append("</td></tr><tr><td align=center>");
				sb.Append("<input type=submit value='");sb.Append(lang["login_submit"]);sb.Append("' onclick='return checkForm();'>　");
				sb.Append("<input type=reset value='");sb.Append(lang["login_reset"]);sb.Append("'>");
			sb.Append("</td></tr>");
			sb.Append("</form>");
			sb.Append("</table>");

			return sb;
		}
		#region 分页
		private string SplitPage(string content)
		{
			string split="[dvnews_page]"; //分页符
			int Page=1;
			
			//创建输出
			StringBuilder sb=new StringBuilder();
			
			ArrayList contentArray=new ArrayList();
			// Splits on the marker. For "A[dvnews_page]B[dvnews_page]C" the pieces are A, B and C.
			// A leading marker gives an empty first page, while a trailing marker adds no empty
			// last page.
			while(content!="")
			{
				int pos=content.IndexOf(split);
				if(pos>=0)
				{
					contentArray.Add(content.Substring(0,pos));
					content=content.Remove(0,pos+split.Length);
				}
				else{
					contentArray.Add(content);
					content="";
				}
			
			}
			
			// uint.Parse throws on a sign or on non-digits. A large value such as 4294967295 turns
			// negative after the cast to int and is then reset to 1 by the next line.
			if(Request.QueryString["page"]!=null) Page=(int)uint.Parse(Request.QueryString["page"]);
			if(Page>contentArray.Count || Page<1) Page=1; //恶意查询的处理



			if(Page==1)
			{
			//记数器
			myCommand.CommandText="update article set hits=hits+1,weekHits=weekHits+1,dayHits=dayHits+1 where articleID="+ArticleID;
			ConnOpen();
			myCommand.ExecuteNonQuery();
			}
			
			
			
			// Page is now between 1 and the page count, so the index is always valid.
			sb.Append(contentArray[Page-1]);
			//导航确定
			sb.Append("<div style='width:100%;text-align:center;font-family:Courier 宋体;font-size:12px'>");
			//有前一页
			if(Page>1)
			{
				sb.Append("<a href=?ID="+ArticleID+"&cid="+classID+"&page="+(Page-1).ToString()+">"+lang["prev_page"].ToString()+"</a> ");
			}
			// Every page number is listed; the current one is plain grey text and the others are
			// links that keep the ID and class.
			for(int i=1;i<=contentArray.Count;i++)
			{
				if(Page==i)	sb.Append("<font class=gray>["+i+"]</font> ");
				else sb.Append("<a href=?ID="+ArticleID+"&cid="+classID+"&page="+i.ToString()+">["+i+"]</a> ");
			}
			//有后一页
			if(Page<contentArray.Count)
			{
				sb.Append("<a href=?ID="+ArticleID+"&cid="+classID+"&page="+(Page+1)+">"+lang["next_page"].ToString()+"</a> ");
			}
			
			return sb.ToString();

		}
		#endregion
	}
}

/*
 * Builds a JavaScript response that writes an HTML list of articles, picture articles or an admin
 * ranking into the calling page. Page_Load calls ConnOpen and copies the query-string options into
 * the fields, so it must run before JsList. JsList then derives the site's base URL and picks one
 * builder. Each builder runs one query through the shared myCommand and myReader, appends HTML to
 * a StringBuilder, and wraps the result in a single document.write call.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Talradex.Time;
namespace Article
{
	public class ArticleScriptPage : BasePage
	{
		/// <summary>
		/// Base URL of the folder holding js.aspx, ending in a slash; set by JsList and prefixed to
		/// every link and image path.
		/// </summary>
		private string UrlPath;
		/// <summary>
		/// Selects the ordering in TopList, or switches JsList to AdminChart when it is
		/// "adminchart". In ImgTopList, "v" means a vertical layout.
		/// </summary>
		private string _topType="new";
		private int _topNum=10;
		private int _maxLength=10;
		private int _showClass=0;
		private int _showDate=0;
		private int _showHits=0;
		private int _showNew=0;
		private int _img=0;
		private int _classID=0;
		private int _nclassID=0;
		private int _topicID=0;

		/// <summary>
		/// HtmlEncode handles &lt;, &gt; and &amp;, and the extra replace turns apostrophes into
		/// &amp;#39; so text cannot close the single-quoted attributes the builders write.
		/// </summary>
		private static string HtmlText(string s)
		{
			return HttpUtility.HtmlEncode(s).Replace("'","&#39;");
		}

		public void Page_Load()
		{
			ConnOpen();
			lang=GetLanguage("js.aspx");
			// A missing key keeps the default; int.Parse throws on a value that is not a number.
			// The nclass, class and topic ids only filter when above zero.
			if(Request.QueryString["ClassID"]!=null) _classID=int.Parse(Request.QueryString["ClassID"]);
			if(Request.QueryString["NclassID"]!=null) _nclassID=int.Parse(Request.QueryString["NclassID"]);
			if(Request.QueryString["TopicID"]!=null) _topicID=int.Parse(Request.QueryString["TopicID"]);
			if(Request.QueryString["Type"]!=null) _topType=Request.QueryString["Type"].ToLower();
			if(Request.QueryString["Num"]!=null) _topNum=int.Parse(Request.QueryString["Num"]);
			if(Request.QueryString["showClass"]!=null) _showClass=int.Parse(Request.QueryString["ShowClass"]);
			if(Request.QueryString["showDate"]!=null) _showDate=int.Parse(Request.QueryString["ShowDate"]);
			if(Request.QueryString["showHits"]!=null) _showHits=int.Parse(Request.QueryString["ShowHits"]);
			if(Request.QueryString["showNew"]!=null) _showNew=int.Parse(Request.QueryString["ShowNew"]);
			if(Request.QueryString["img"]!=null) _img=int.Parse(Request.QueryString["img"]);
			if(Request.QueryString["maxLen"]!=null) _maxLength=int.Parse(Request.QueryString["maxLen"]);
		}

		//列出显示列表
		public void JsList(string bullet)
		{ 
			Response.Clear();
			if(Request.Url.IsDefaultPort==true)
				UrlPath="http://"+Request.Url.Host+Request.Url.AbsolutePath;
			else
				UrlPath="http://"+Request.Url.Host+":"+Request.Url.Port+Request.Url.AbsolutePath;

			UrlPath=UrlPath.Remove(UrlPath.IndexOf("js.aspx",StringComparison.OrdinalIgnoreCase),7);

			// AdminChart wins over img=1, and img=1 wins over the plain list.
			if(_topType=="adminchart") AdminChart(); 
			else if(_img==1)
				ImgTopList(); 
			else
				TopList(bullet);
		}

		private void TopList(string bullet)
		{ //生成字符串 
			string strQuery,strFrom;
			StringBuilder myLine=new StringBuilder();
			TimeSpan ts;
			int i=0;

		 	//得到记录 
			strQuery="select top "+_topNum+" title, articleID,dateandtime,highlight,";
			// Both class modes join the class and subclass tables. The left join leaves nclass
			// null for articles without a subclass, which case 2 checks later.
			if(_showClass==1 || _showClass==2)
				strFrom=", class, article.classid, nclass, article.nclassid from Aclass right outer join (article left join Anclass on Anclass.nclassID=article.nclassID) on Aclass.classID=article.classID";
			else
				strFrom=" from article";

			// Only one filter applies, with nclassID first, then classID, then topicID. Every
			// branch keeps hidden articles (isshow 0) out.
			if(_nclassID>0) strFrom+=" where isshow<>0 and article.Nclassid="+_nclassID;
			else if(_classID>0) strFrom+=" where isshow<>0 and article.classID="+_classID;
			else if(_topicID>0) strFrom+=" where isshow<>0 and article.topicid="+_topicID;
			else strFrom+=" where isshow<>0";
			
			// Any unknown Type falls to the default newest-first order. Each case names the count
			// column "hits" so the row loop can read it the same way.
			switch(_topType)
			{
				case "hot":
					strQuery+="hits "+strFrom+" order by hits desc, articleID ";
					break;
				case "new":
				default:
					strQuery+="hits "+strFrom+" order by articleID desc";
					break;
				case "dayhot":
					strQuery+="dayhits as hits"+strFrom+" order by dayhits desc, articleID";
					break;
				case "weekhot":
					strQuery+="weekhits as hits"+strFrom+" order by weekhits desc, articleID";
					break;
			}
			myCommand.CommandText=strQuery;
			myReader=myCommand.ExecuteReader();
		
			while(myReader.Read())
			{
				myLine.Append(bullet);
				if(_showClass==1)
				{ //只显示大类 
					myLine.Append("[<a href='"); 
					myLine.Append(UrlPath); 
					myLine.Append("list.aspx?ClassID=");
					myLine.Append(myReader["classid"].ToString()); 
					myLine.Append("' target=_blank>"); 
					myLine.Append(HtmlText(myReader["class"].ToString())); 
					myLine.Append("</a>] "); 
				}
				else if(_showClass==2)
				{
					myLine.Append("[<a href='"); 
					myLine.Append(UrlPath); 
					myLine.Append("list.aspx?ClassID=");
					myLine.Append(myReader["classid"].ToString()); 
					if(Convert.IsDBNull(myReader["nclass"]))
					{
						myLine.Append("' target=_blank>"); 
						myLine.Append(HtmlText(myReader["class"].ToString())); 
					}
					else
					{
						myLine.Append("&nclassID=");
						myLine.Append(myReader["nclassid"].ToString()); 
						myLine.Append("' target=_blank>"); 
						myLine.Append(HtmlText(myReader["nclass"].ToString())); 
					}
					myLine.Append("</a>] "); 
				}
				myLine.Append("<a target=_blank href="); 
				myLine.Append(UrlPath); 
				myLine.Append("show.aspx?ID="); 
				myLine.Append(myReader["articleid"].ToString()); 
				// The cast needs a non-null boolean column; a highlighted link gets the highlight
				// style class.
				if((bool)myReader["highlight"]) myLine.Append(" class=highlight"); 
				// Column 0 is title. With maxLen 10 and a 14-character title, the full text goes
				// into the tooltip and the link shows the first 10 characters plus "...".
				if(myReader.GetString(0).Length>_maxLength)
				{
					myLine.Append(" title='"); 
					myLine.Append(HtmlText(myReader["title"].ToString()));
					myLine.Append("'>"); 
					myLine.Append(HtmlText(myReader["title"].ToString().Substring(0,_maxLength)));  
					myLine.Append("...");
				}
				else
				{
					myLine.Append(">"); 
					myLine.Append(HtmlText(myReader["title"].ToString())); 
				}
	
				myLine.Append("</a> "); 
	
				if(_showDate==1 || _showHits==1)
				{
					myLine.Append("<font class=gray>(");
					if(_showDate==1)
					{
						// Dates before midnight today are plain; today's dates are wrapped in the
						// time style.
						if((System.DateTime)myReader["dateandtime"]<System.DateTime.Today.Date)
							myLine.Append(Time.FormatTime((System.DateTime)myReader["dateandtime"])); 
						else
						{
							myLine.Append("<font class=time>"); 
							myLine.Append(Time.FormatTime((System.DateTime)myReader["dateandtime"])); 
							myLine.Append("</font>"); 
						}
	
						if(_showHits==1) myLine.Append(",");
					}
		
					if(_showHits==1)
					{
						myLine.Append("<font class=hit>");
						myLine.Append(myReader["hits"].ToString());
						myLine.Append("</font>");
					}
					myLine.Append(")</font>");
				}
	
				if(_showNew==1)
				{
					// Age in hours picks the badge: 0.5 gives new1, 5 gives new2, 20 gives new3,
					// and 30 gives none. A future date has negative hours and gets new1.
					ts=System.DateTime.Now-Convert.ToDateTime(myReader["dateandtime"]); 
					if(ts.TotalHours<=1)
						myLine.Append(" <img src="+UrlPath+"pic/new1.gif title=1小时内更新>");
					else if(ts.TotalHours<=12)
						myLine.Append(" <img src="+UrlPath+"pic/new2.gif title=12小时内更新>");
					else if(ts.TotalHours<=24)
						myLine.Append(" <img src="+UrlPath+"pic/new3.gif title=24小时内更新>");
				}
				myLine.Append("<br>");
				i++;
			}//end while
			// i counts the rows written, so an empty result still writes a message instead of an
			// empty string.
			if(i==0) myLine.Append("&nbsp;暂时没有相应内容");
			myReader.Close();
			// Double quotes become \" so the HTML can sit inside the double-quoted JavaScript
			// string written below. This is why the markup itself uses only single quotes or
			// unquoted attributes.
			myLine.Replace("\"","\\\"");
			Response.Write("document.write(\"");
			Response.Write(myLine.ToString());
			Response.Write("\");");
		}

		private void ImgTopList()
		{ //生成字符串 
			string strQuery,strFrom;
			StringBuilder myLine=new StringBuilder();
			string strimg;
			int i=0;

		 	//得到记录 
			strQuery="select top "+_topNum+" title, articleID,titleimg";
			// Only shown articles flagged as picture news qualify, always newest first, with an
			// optional single filter as in TopList.
			strFrom=" from article where isshow<>0 and imgnews<>0 ";
			if(_nclassID>0) strFrom+=" and article.Nclassid="+_nclassID;
			else if(_classID>0) strFrom+=" and article.classID="+_classID;
			else if(_topicID>0) strFrom+=" and article.topicid="+_topicID;
			
			strQuery+=strFrom+" order by articleid desc";
			myCommand.CommandText=strQuery;
			myReader=myCommand.ExecuteReader();
			// "v" gives one table row per article; any other Type puts all articles in one row.
			if(_topType=="v")
			{
				myLine.Append("<table >");
				while(myReader.Read())
				{
					myLine.Append("<tr align=center><td width=180>");
					// An absolute http or https image path is kept as it is; a relative one is
					// resolved against UrlPath before FlashImg builds its markup.
					strimg=myReader.GetString(2);
					if(strimg.ToLower().IndexOf("http://")==0 || strimg.ToLower().IndexOf("https://")==0)
						strimg=FlashImg(strimg);
					else
						strimg=FlashImg(UrlPath+strimg);
					myLine.Append(strimg);
	
					myLine.Append("<br><a target=_blank href='");
					myLine.Append(UrlPath); 
					myLine.Append("show.aspx?ID="); 
					myLine.Append(myReader.GetInt32(1));  
					myLine.Append("'>");
					myLine.Append(HtmlText(myReader.GetString(0)));   
					myLine.Append("</a></td></tr>");
					i++;
				}//end while
				myLine.Append("</table>");
			}
			else
			{
				myLine.Append("<table ><tr align=center>");
				while(myReader.Read())
				{
					myLine.Append("<td width=180>");
					strimg=myReader.GetString(2);
					if(strimg.ToLower().IndexOf("http://")==0 || strimg.ToLower().IndexOf("https://")==0)
						strimg=FlashImg(strimg);
					else
						strimg=FlashImg(UrlPath+strimg);
					myLine.Append(strimg);
	
					myLine.Append("<br><a target=_blank href='");
					myLine.Append(UrlPath); 
					myLine.Append("show.aspx?ID="); 
					myLine.Append(myReader.GetInt32(1));  
					myLine.Append("'>");
					myLine.Append(HtmlText(myReader.GetString(0)));   
					myLine.Append("</a></td>");
					i++;
				}//end while
				myLine.Append("</tr></table>");
			}
			if(i==0) myLine.Append("&nbsp;暂 时 没 有 相 应 新 闻");
			myReader.Close();
			myLine.Replace("\"","\\\"");
			Response.Write("document.write(\"");
			Response.Write(myLine.ToString());
			Response.Write("\");");
		}

		private void AdminChart()
		{ //生成字符串 
			string strQuery;
			StringBuilder myLine=new StringBuilder();
			int i=0;

		 	//得到记录 
			strQuery="select top "+_topNum+" [username],[addnum] from [admin] order by [addnum] desc ";
			myCommand.CommandText=strQuery;
			myReader=myCommand.ExecuteReader();

			myLine.Append("<table width=100% border=0><tr><td>");
			while(myReader.Read())
			{
				// A row is closed and a new one opened only between entries. The first entry uses
				// the cell opened before the loop, and the last uses the cell closed after it.
				// With three users the cells read 1., 2. and 3.
				if(i>0) myLine.Append("</td></tr><tr><td>");
				myLine.Append(i+1);
				myLine.Append(".");  
				myLine.Append(HtmlText(myReader["username"].ToString()));
				myLine.Append("</td><td width=50 align=right>");  
				myLine.Append(myReader["addnum"].ToString());
				myLine.Append("篇");  
				i++;
			}//end while
			if(i==0) myLine.Append("&nbsp;暂 时 没 有 相 应 新 闻");
			myReader.Close();
		    myLine.Append("</td></tr></table>");
			myLine.Replace("\"","\\\"");
			Response.Write("document.write(\"");
			Response.Write(myLine.ToString());
			Response.Write("\");");
		}
	}
}

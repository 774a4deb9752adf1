/*
 * Renders a page of image news articles, either for one class picked by classID or for all
 * classes, with a class sidebar and a paged list written straight into the response. Page_Load
 * opens the connection, runs the inherited setup, then fills the heading label. ImgClassList and
 * GetList emit HTML through Response.Write and share the inherited myCommand and myReader, so each
 * closes its reader before the next query. GetList reads a stored article count and works out
 * which article IDs belong to the requested page. It then fetches those articles newest first and
 * writes each one in one of three layouts, followed by a pager.
 */
using	System;
using	System.Data;
using	System.Data.OleDb;
using	System.Web;
using System.Web.UI;
using	System.Web.UI.WebControls;
using	System.Web.UI.HtmlControls;
using	Talradex;
using	Talradex.Encode;


///////////////////////////////////////////////////////////////
// ASP.NET Page - 图列文章列表

namespace Article
{
	/// <summary>
	/// 图列文章列表
	/// </summary>
	public class ImgList : BasePageSearch
	{
		
		/// <summary>
		/// Heading text: the class name when a class is selected, otherwise a fixed label for all
		/// image news.
		/// </summary>
		public	Label  NameLabel;
		//以上行代码为确保重新生成ASPX文件时保持工作正常,不要自行移除或更改

		#region 页面初始化过程

		public void Page_Load(object sender, EventArgs E)
		{
			// The connection must be open before GetName, which runs a query on myCommand.
			ConnOpen();
			lang=GetLanguage("imglist.aspx");
			base.InitPage();
			base.InitConst();
			base.InitStyle();
			GetName();
		}

		/// <summary>
		/// For classID 0 or below it sets the fixed text and runs no query; for a class with no
		/// matching row the label keeps whatever text it already had.
		/// </summary>
		private void GetName()
		{
			if (classID > 0)
				myCommand.CommandText = "select class from Aclass where classID=" + classID;
			else
			{
				NameLabel.Text = "全部图片新闻";
				return;
			}

			// The reader is closed after use because the other methods reuse the same shared
			// reader and command.
			myReader	= myCommand.ExecuteReader();
			if (myReader.Read())
				NameLabel.Text	= myReader.GetString(0);
			myReader.Close();
		}

		#endregion


		#region 显示自定义方法

		/// <summary>
		/// Writes one link per class in orderID order, each followed by the class's stored
		/// image-news count in gray parentheses.
		/// </summary>
		public void ImgClassList()
		{
			myCommand.CommandText =
			"select classID,class,imgnewsnum from Aclass order by orderID";

			
			myReader = myCommand.ExecuteReader();
			while (myReader.Read())
			{
				Response.Write("<img src='");
				Response.Write(style.PicVclassBullet);
				Response.Write("' align=absmiddle> <a href=imglist.aspx?ClassID=");
				Response.Write(myReader.GetInt32(0));
				// The class that matches the current classID gets a bold style attribute appended
				// inside the same anchor tag.
				if (classID == myReader.GetInt32(0))
					Response.Write(" style='font-weight:bold' >");
				else
					Response.Write(">");
				Response.Write(myReader.GetString(1));
				Response.Write("</a> <font class=gray>(");
				Response.Write(myReader.GetInt32(2));
				Response.Write(")</font><br>");
			}
			myReader.Close();
		}

		/// <summary>
		/// Pages by article ID instead of by row offset: it takes a window of ascending IDs, keeps
		/// its smallest and largest, then selects the articles in that ID range in descending
		/// order.
		/// </summary>
		public void GetList()
		{
			string	strSql,pagerQuery,strID,imgHtml;
			int		curPageNO,pageStart,maxRecords;
			int		pageSize	= 6;
			int		pageMax,pageMin,count;
			
			int i=0;
			
			
			//当前页号
			if (!int.TryParse(Request.QueryString["page"], out curPageNO))
				curPageNO = 1;


			//标题
			string selTitle = " articleid, title, left(content,250), summary, titleimg, dateandtime, hits, ishtml, permitGroups ";

			// 取得记录总数
			if (classID >0)
				strSql = "select imgnewsNum from Aclass where classID=" + classID;
			else
				strSql = "select top 1 imgNewsNum from const ";

			// The total comes from a stored counter column, not from counting article rows; if the
			// counter row is missing, nothing at all is written, not even the pager.
			myCommand.CommandText = strSql;
			myReader = myCommand.ExecuteReader();
			if (myReader.Read())
				count = myReader.GetInt32(0);
			else
				{
					myReader.Close();
					return;
				}
			
			myReader.Close();

			// A zero or negative count writes a short notice and skips both the list and the
			// pager.
			if (count < 1)
			{
				Response.Write("&nbsp; 暂时没有相应内容");
				return;
			}



			// For example, count 14 and pageSize 6 give pageMax 3, and a requested page 5 is
			// reduced to 3; a page number of 0 or below is not raised.
			pageMax = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(count) / pageSize));
			if (curPageNO > pageMax) curPageNO = pageMax;



			// 转到分表中取
			// 注: 显示时区分顺序是否按ID
			if (classID > 0)
			{
				// strID lists matching IDs oldest first; strSql ends with "articleid<=" so the
				// upper ID bound can be appended later.
				strID	= "select articleID from article where imgnews=-1 and ClassID=" + classID + " order by articleid";
				strSql = "select " + selTitle + " from article where imgnews=-1 and Classid=" + classID +"  and articleid<=";
				pagerQuery = "&ClassID=" + classID;
			}
			else
			{
				strID	= "select articleID from article where imgnews=-1 order by articleid";
				strSql = "select " + selTitle + " from article where imgnews=-1 and articleid<=";
				pagerQuery = "";
			}


			DataSet myDs = new DataSet();
			myCommand.CommandText = strID;
			// The newest articles sit at the end of the ascending list, so page 1 takes the last
			// rows. With count 14, page 1 gives pageStart 8 and 6 rows (rows 8 to 13); page 3
			// gives -4, which becomes pageStart 0 with 2 rows.
			pageStart	= count - curPageNO * pageSize;
			if (pageStart<0) { maxRecords=pageSize + pageStart; pageStart= 0;} 

			else maxRecords=pageSize; 

			// Loads maxRecords rows starting at pageStart into a table named maxid.
			myAdapter.Fill(myDs,pageStart,maxRecords,"maxid");
			if ( myDs.Tables["maxid"].Rows.Count >0)
			{
				// Because the IDs are ascending, the first row holds the smallest ID and the last
				// row the largest.
				pageMin	= int.Parse(myDs.Tables["maxid"].Rows[0][0].ToString());
				pageMax	= int.Parse(myDs.Tables["maxid"].Rows[myDs.Tables["maxid"].Rows.Count - 1][0].ToString());
			}
			else
			{
				// With no rows, the range becomes 0 to 0.
				pageMax	= 0;
				pageMin	= 0;
			}
			
			
			// Descending order puts the newest article of the page first.
			myCommand.CommandText = strSql + pageMax + " and articleid >=" + pageMin + " order by articleid desc";


			// 图文
			myReader		= myCommand.ExecuteReader();
			Response.Write("<table width=100% cellspacing=0 cellpadding=0 border=0>");
			while ( myReader.Read())
				{
				 i++;
				// "left" puts the image cell before the text; "right" and the default case write
				// the same markup, with the text first and the image on the right.
				switch (myConst.ImgAlign)
				{
					case	"left":
						Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;<img src='");
						Response.Write(style.PicBullet);
						Response.Write("' align=absmiddle>");
						// A non-null permitGroups value adds a lock icon in front of the title.
						if (! Convert.IsDBNull(myReader["permitGroups"]))
						{
							Response.Write("<img src='");
							Response.Write(style.PicLock);
							Response.Write("' align=absmiddle title=限会员 border=0>");
						}
				
						Response.Write(myReader.GetString(1));
						// 显示NEW符号
						if (myConst.ShowNew)
							Response.Write(ImgNew((DateTime) myReader["dateandtime"]));
				
				        Response.Write("</td></tr>");
						
						Response.Write("<tr><td width=20% style=padding:10px align=center><a href='javascript:opennews(");
						Response.Write(myReader.GetInt32(0));
						Response.Write(")'>");
						imgHtml = FlashImg(myReader.GetString(4));
						Response.Write(imgHtml);
						Response.Write("</a></td><td width=80% style=padding:10px valign=top>");
						// With no summary, the text is the first 250 characters of the content,
						// passed through NoHtml when ishtml is true and through NoUbb otherwise; a
						// summary is written unchanged.
						if (myReader.IsDBNull(3))
							if (myReader.GetBoolean(7))
								Response.Write(Encode.NoHtml(myReader.GetString(2)));
							else
								Response.Write(Encode.NoUbb(myReader.GetString(2)));
						else
							Response.Write(myReader.GetString(3));
				        Response.Write("<div style=width:100%;text-align:right><font class=gray>(");
						// Dates before today are written plain; today's date or later is wrapped
						// in the time class.
						if (myReader.GetDateTime(5) < DateTime.Today.Date)
							Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(5), myConst.DateFormat));
						else
						{
							Response.Write("<font class=time>");
							Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(5), myConst.DateFormat));
							Response.Write("</font> ");
						}
						// The hit count is written only when ShowHits is set.
						if (myConst.ShowHits)
						{
							Response.Write(",<font class=hit>");
							Response.Write(myReader.GetInt32(6));
							Response.Write("</font>");
						}
						Response.Write(")</font> ");
						// 增加查看全文链接
						Response.Write("[<a href='javascript:opennews(");
						Response.Write(myReader.GetInt32(0));
						Response.Write(")'>查看全文</a>] ");
						Response.Write("</div></td></tr>");
						break;

					case "right":
						Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;<img src='");
						Response.Write(style.PicBullet);
						Response.Write("' align=absmiddle>");
						if (! Convert.IsDBNull(myReader["permitGroups"]))
						{
							Response.Write("<img src='");
							Response.Write(style.PicLock);
							Response.Write("' align=absmiddle title=限会员 border=0>");
						}
				
						Response.Write(myReader.GetString(1));
						// 显示NEW符号
						if (myConst.ShowNew)
							Response.Write(ImgNew((DateTime) myReader["dateandtime"]));
				
						Response.Write("</td></tr>");
				
						Response.Write("<tr><td width=80% style=padding:10px valign=top>");
						// Same summary and excerpt rule as in the left layout.
						if (myReader.IsDBNull(3))
							if (myReader.GetBoolean(7))
								Response.Write(Encode.NoHtml(myReader.GetString(2)));
							else
								Response.Write(Encode.NoUbb(myReader.GetString(2)));
						else
							Response.Write(myReader.GetString(3));
				        Response.Write("<div style=width:100%;text-align:right>");
						Response.Write("<font class=gray>(");
						if (myReader.GetDateTime(5) < DateTime.Today.Date)
							Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(5), myConst.DateFormat));
						else
						{
							Response.Write("<font class=time>");
							Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(5), myConst.DateFormat));
							Response.Write("</font> ");
						}
						if (myConst.ShowHits)
						{
							Response.Write(",<font class=hit>");
							Response.Write(myReader.GetInt32(6));
							Response.Write("</font>");
						}
						Response.Write(")</font> ");
						// 增加查看全文链接
						Response.Write("[<a href='javascript:opennews(");
						Response.Write(myReader.GetInt32(0));
						Response.Write(")'>查看全文</a>] ");
						Response.Write("</div></td><td width=20% style=padding:10px align=center><a href='javascript:opennews(");
						Response.Write(myReader.GetInt32(0));
						Response.Write(")'>");
						imgHtml = FlashImg(myReader.GetString(4));
						Response.Write(imgHtml);
						Response.Write("</a></td></tr>");
						break;

					default:
						Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;<img src='");
						Response.Write(style.PicBullet);
						Response.Write("' align=absmiddle>");
						if (! Convert.IsDBNull(myReader["permitGroups"]))
						{
							Response.Write("<img src='");
							Response.Write(style.PicLock);
							Response.Write("' align=absmiddle title=限会员 border=0>");
						}
				
						Response.Write(myReader.GetString(1));
						// 显示NEW符号
						if (myConst.ShowNew)
							Response.Write(ImgNew((DateTime) myReader["dateandtime"]));
				
						Response.Write("</td></tr>");
				
						Response.Write("<tr><td width=80% style=padding:10px valign=top>");
						// Same summary and excerpt rule as in the left layout.
						if (myReader.IsDBNull(3))
							if (myReader.GetBoolean(7))
								Response.Write(Encode.NoHtml(myReader.GetString(2)));
							else
								Response.Write(Encode.NoUbb(myReader.GetString(2)));
						else
							Response.Write(myReader.GetString(3));
				        Response.Write("<div style=width:100%;text-align:right>");
						Response.Write("<font class=gray>(");
						if (myReader.GetDateTime(5) < DateTime.Today.Date)
							Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(5), myConst.DateFormat));
						else
						{
							Response.Write("<font class=time>");
							Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(5), myConst.DateFormat));
							Response.Write("</font> ");
						}
						if (myConst.ShowHits)
						{
							Response.Write(",<font class=hit>");
							Response.Write(myReader.GetInt32(6));
							Response.Write("</font>");
						}
						Response.Write(")</font> ");
						// 增加查看全文链接
						Response.Write("[<a href='javascript:opennews(");
						Response.Write(myReader.GetInt32(0));
						Response.Write(")'>查看全文</a>] ");
						Response.Write("</div></td><td width=20% style=padding:10px align=center><a href='javascript:opennews(");
						Response.Write(myReader.GetInt32(0));
						Response.Write(")'>");
						imgHtml = FlashImg(myReader.GetString(4));
						Response.Write(imgHtml);
						Response.Write("</a></td></tr>");
						break;
				}
			}
			Response.Write("</table>");
			myReader.Close();
			// The pager gets the clamped page number, the stored count and pagerQuery, so its
			// links keep the ClassID filter.
			Talradex.Pager.Pager myPager=new Talradex.Pager.Pager(curPageNO,count,pageSize,pagerQuery);			
			Response.Write("<table width=95% align=center height=40><tr><td align=center>");
			Response.Write(myPager.Text);
			Response.Write("</td></tr></table>");
		}


		#endregion

		public ImgList()
		{
		}
	}
}

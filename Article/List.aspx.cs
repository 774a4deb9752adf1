/*
 * Writes a paged list of article links straight into the response, for either a class chosen by
 * classID or a topic chosen by the topicID query value. Page_Load loads the language table and
 * page settings, reads topicID and puts the class or topic name into NameLabel. GetList relies on
 * that topicID, so it must run after Page_Load. It pages in two queries: the first fetches only
 * the current page's slice of article IDs in descending order, and the second fetches the full
 * rows whose IDs lie between that slice's first and last ID. BindAllNew and dlAll_ItemBound fill a
 * nested list of child classes, each with its newest articles.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using Talradex.Encode;
using Talradex.Pager;
using Talradex.Time;

namespace Article
{
	/// <summary>
	/// list 
	/// 文章列表显示
	/// </summary>
	public class List : BasePageSearch
	{
		public System.Web.UI.WebControls.Label NameLabel;
		/// <summary>
		/// Set from the query string, and 0 when absent; it is only consulted when classID is not
		/// positive.
		/// </summary>
		int topicID;
		public System.Web.UI.WebControls.DataList dlAll;

		public void Page_Load(object sender, System.EventArgs E)
		{
			// lang must be loaded before GetName, because a topic heading appends
			// lang["title_topic"].
			lang=GetLanguage("list.aspx");
			InitPage();
			InitConst();
			InitStyle();
			
			//获取topic
			if (Request.QueryString["topicID"]!=null)
				topicID=Int32.Parse(Request.QueryString["topicID"]);
			else
				topicID=0;
			// Runs after topicID is parsed, since GetName falls back to the topic when classID is
			// not positive.
			GetName();
		}
		private void GetName()
		{
			if (NameLabel!=null)
            {
				// A class takes priority over a topic when both are set.
				if (classID>0)
				{
					DataRow[] dr;
					dr=DTclass().Select("classid="+classID);
					// Only exactly one matching class row sets the label, so a missing or
					// duplicated class ID leaves it unchanged.
					if (dr.Length==1)
						NameLabel.Text=dr[0]["class"].ToString();
				}	
				else if (topicID>0)
				{
					myCommand.CommandText="select topic from Atopic where topicID="+topicID;
					ConnOpen();
					myReader=myCommand.ExecuteReader();
					if (myReader.Read())
						NameLabel.Text=myReader["topic"].ToString()+lang["title_topic"];
					
					myReader.Close();
				}
			}
		}
		public void GetList()
		{
			string sqlPk,sql,sqlCount,numField;
			DataTable dtClass=DTclass(); 
			DataView dv=new DataView(dtClass );
			dv.AllowDelete=true;
		
			// iCount is the total used for the empty-list check and the pager, taken from stored
			// counts rather than counted from the article table.
			int iPage,PageCount,iCount=0,maxID,minID,i;
			if (Request.QueryString["page"]!=null)
				iPage=Int32.Parse(Request.QueryString["page"]);
			else
				iPage=1;

			// Style 3 shows summaries, so it also pulls the first 250 characters of content to use
			// when a summary is empty.
			if (myConst.ListStyle==3)
				numField=" articleID, title, classid, hits, dateandtime, highlight, left(content,250) as content, summary, permitGroups, aurl ";
			else
				numField=" articleID, title, classid, hits, dateandtime, highlight, permitGroups, aurl ";

			if (classID>0)
			{
				// If the class is not in the class table, nothing at all is written.
				dv.RowFilter="classid="+classID;
				if (dv.Count==0)
					return ;
				else
					iCount=(int)dv[0]["articlenum"]+(int)dv[0]["imgnewsnum"];

			}
			else if (topicID>0)
			{
				// For a topic, the total is the stored newsNum, and an unknown topic writes
				// nothing.
				sqlCount="select newsNum from Atopic where topicID="+topicID;
				myCommand.CommandText=sqlCount;
				ConnOpen();
				myReader=myCommand.ExecuteReader();
				if (myReader.Read())
					iCount=myReader.GetInt32(0);
				else
				{
					myReader.Close();
					return;
				}
				myReader.Close();
			}
			else
				return ;

			// A total of zero or less writes the no-match message and no pager.
			if (iCount<1)
			{
				Response.Write(lang["no_news_match"].ToString());
				return;
			}
			PageCount=Convert.ToInt32(Math.Ceiling( Convert.ToDouble(iCount)/myConst.PageSize));

			string myMDB=myConnection.ConnectionString.ToLower();
			// A connection string containing sqloledb stops here with a message, so only other
			// providers reach the list.
			if (myMDB.IndexOf("sqloledb")>=0)
			{
				Response.Write("Unofficial sql server version");
					return;
			}
			else
			{
				int startRecord,maxRecords;
				if (classID>0) //如果栏目ID大于0，则按照栏目查找
				{
					#region 栏目分页语句
					string ids=ChildIDs(classID);
					// The IDs returned by ChildIDs go inside IN (...), so they must be a
					// comma-separated list of class IDs.
					sqlPk="select articleID from article  where ClassID in ("+ids+") order by articleid desc";
					// The statement ends in "articleid<=" so the page's max ID and min bound can
					// be appended later.
					sql="select "+numField+"  from article where Classid in ("+ids+")  and articleid<=";
					#endregion
					// sqlCount is reused as the query-string suffix the pager adds to its links.
					sqlCount="&cid="+classID;
				}
				else if (topicID>0)
				{
					#region 专题分页语句
					sqlPk="select articleID from article  where topicID="+topicID+" order by articleid desc";
					sql="select "+numField+" from article where topicid="+topicID+" and articleid<=";
					#endregion
					sqlCount="&TopicID="+topicID;
				}
				else
					return ;

				DataSet ds=new DataSet();
				myCommand.CommandText=sqlPk ;
				// Example: page 3 with PageSize 20 gives startRecord 40 and maxRecords 20, so only
				// rows 41 to 60 of the descending ID list are kept.
				startRecord=((iPage-1)*myConst.PageSize);
				maxRecords=myConst.PageSize;
				ConnOpen();
				myAdapter.Fill(ds,startRecord,maxRecords,"maxid");
				if (ds.Tables["maxid"].Rows.Count>0)
				{
					// The IDs are sorted descending, so the first row holds the largest ID and the
					// last row the smallest. For example, IDs 980 down to 950 become the range 950
					// to 980, which the second query fills with the same filter.
					maxID=(int)ds.Tables["maxid"].Rows[0][0];
					minID=(int)ds.Tables["maxid"].Rows[ds.Tables["maxid"].Rows.Count-1][0];
				}
				else
				{
					// A page past the end collapses the range to 0..0, which normally returns no
					// rows.
					maxID=0;
					minID=0;
				}
				myCommand.CommandText=sql+maxID+" and articleid >="+minID+" order by articleid desc";
				ConnOpen();
				myReader=myCommand.ExecuteReader();
				i=0;
				#region 显示文章列表
				switch (myConst.ListStyle)
				{
					// Style 1 and any unknown style share this plain line-per-article layout.
					case 1:
					default:
						Response.Write("<div style='margin:10px 5px'>");
						while(myReader.Read())
						{
							string permitGroup,title,url;
							int newsid;
							bool highlight;
							int hits,classid;
							DateTime dt;
							permitGroup=myReader["permitGroups"].ToString();
							title=myReader["title"].ToString();
							newsid=(int)myReader["articleid"];
							highlight=(bool)myReader["highlight"];
							hits=(int)myReader["hits"];
							dt=(DateTime)myReader["dateandtime"];
							url=myReader["aurl"].ToString();
							classid=(int)myReader["classid"];
							// An empty aurl links to show.aspx with the article and class IDs, and
							// a non-empty aurl is used as the link as is.
							if (url=="")
								url="show.aspx?id="+newsid+"&cid="+classid;
							Response.Write("<img src='"+style.PicBullet+"' align=absmiddle>");
							// ImgLock is given true when permitGroups is non-empty.
							Response.Write(ImgLock(permitGroup!=""));
							Response.Write("<a href='"+Server.HtmlEncode(url)+"' ");
							if (myConst.OpenNews)
								Response.Write(" target='_blank' ");
							if (highlight) Response.Write(" class='highlight' ");
							Response.Write(">"+title+"</a>  <font class=gray>(");
							// Dates before today are written plainly, while today's or later dates
							// are wrapped in the time class.
							if (dt<DateTime.Today.Date)
								Response.Write(Time.FormatTime(dt, myConst.DateFormat));
							else
							{
								Response.Write("<font class=time>"+Time.FormatTime(dt, myConst.DateFormat)+"</font>");
							}
							if (myConst.ShowHits)
							{
								Response.Write(",<font class=hit>"+hits+"</font>");
							}
							Response.Write(")</font>");
							if (myConst.ShowNew) Response.Write(ImgNew(dt) );
							
							Response.Write("<br>");
							i++;
						}
						Response.Write("</div>");
						break;
					case 2:
						Response.Write("<table width=100% cellpadding=0 cellspacing=0 border=0 style=word-break:break-all>");
						Response.Write("<tr align=center class='tdbg-dark' height=25><td width=*><b>标&nbsp; &nbsp;题</b></td><td width=70><b>日 期</b></td>");
						if (myConst.ShowHits) Response.Write("<td width=50><b>点击</b></td>");
						Response.Write("</tr>");
						while(myReader.Read())
						{
							string title,permitGroup,url;
							int newsid;
							bool highlight;
							int hits,classid;
							DateTime dt;
							title=myReader["title"].ToString();
							newsid=(int)myReader["articleid"];
							permitGroup=myReader["permitgroups"].ToString();
							highlight=(bool)myReader["highlight"];
							url=myReader["aurl"].ToString();
							dt=(DateTime)myReader["dateandtime"];
							hits=(int)myReader["hits"];
							classid=(int)myReader["classid"];
							if (url=="")
								url="show.aspx?id="+newsid+"&cid="+classid;
							Response.Write("<tr class='tdbg");
							// i alternates the row class, so odd rows get tdbg-dark and even rows
							// tdbg.
							if (i%2==1) Response.Write("-dark");
							Response.Write("'><td>&nbsp;<img src='"+style.PicBullet+"' align=absmiddle>");
							Response.Write(ImgLock(permitGroup!=""));
							Response.Write("<a href='"+Server.HtmlEncode(url)+"' ");
							if (myConst.OpenNews)
								Response.Write(" target='_blank' ");
							if (highlight) Response.Write(" class=highlight");
							Response.Write(">"+title+"</a>");
							if (myConst.ShowNew) Response.Write(ImgNew(dt));
							Response.Write("</td><td>");
							if (dt<DateTime.Today.Date)
								Response.Write(" <font class=gray>");
							else
								Response.Write(" <font class=time>");
							Response.Write(Time.FormatTime(dt, myConst.DateFormat)+"</td>");
							if (myConst.ShowHits)
							{
								Response.Write("<td align=center><font class=hit>"+hits+"</font></td>");
							}
							Response.Write("</tr>");
							i++;
						}
						Response.Write("</table>");
						break;
					case 3:
						Response.Write("<table width=100% cellpadding=0 cellspacing=0 border=0>");
						while(myReader.Read())
						{
							string title,permitGroup,url,summary,content;
							int newsid;
							bool highlight;
							int hits,classid;
							DateTime dt;
							title=myReader["title"].ToString();
							newsid=(int)myReader["articleid"];
							permitGroup=myReader["permitgroups"].ToString();
							highlight=(bool)myReader["highlight"];
							url=myReader["aurl"].ToString();
							dt=(DateTime)myReader["dateandtime"];
							summary=myReader["summary"].ToString();
							content=myReader["content"].ToString();
							hits=(int)myReader["hits"];
							classid=(int)myReader["classid"];
							if (url=="")
								url="show.aspx?id="+newsid+"&cid="+classid;
							Response.Write("<tr><td class='summary-title'>&nbsp;<img src='"+style.PicBullet+"' align=absmiddle>");
							Response.Write(ImgLock(permitGroup!=""));
							Response.Write("<a href='"+Server.HtmlEncode(url)+"' ");
							if (myConst.OpenNews) Response.Write(" target='_blank' >");
							else
								Response.Write(">");
							Response.Write(title+"</a>");

							if (myConst.ShowNew) Response.Write(ImgNew(dt));
							Response.Write("</td></tr><tr><td style='padding:5px 10px'>");
							// When the summary is empty, the 250-character content excerpt is
							// shown after passing through Encode.NoHtml.
							if (summary=="")
								Response.Write(Encode.NoHtml(content));
							else
								Response.Write(summary);
							Response.Write("<div style='width:100%;text-align:right'><font class=gray>(");
							if (dt<DateTime.Today.Date)
								Response.Write(Time.FormatTime(dt, myConst.DateFormat));
							else
							{
								Response.Write("<font class=time>"+Time.FormatTime(dt, myConst.DateFormat)+"</font>");
							}
							if (myConst.ShowHits)
							{
								Response.Write(",<font class=hit>"+hits+"</font>");
							}
							Response.Write(")</font> <a href='"+Server.HtmlEncode(url)+"' ");
							if (myConst.OpenNews) Response.Write(" target='_blank' ");
							Response.Write(">"+lang["read_detail"]+"</a> </div></td></tr>");
							i++;
						}
						Response.Write("</table>");
						break;

				}

				myReader.Close();
				// i stays 0 when the range query returned no rows for this page.
				if (i==0) Response.Write("&nbsp;该类暂时没有内容<br>");
				#endregion


				// The pager gets the current page, total count, page size and the "&cid=" or
				// "&TopicID=" suffix, with its labels taken from lang.
				Talradex.Pager.Pager p=new Talradex.Pager.Pager(iPage,iCount,myConst.PageSize,sqlCount);
				p.First=lang["pager_first"].ToString();
				p.Last=lang["pager_last"].ToString();
				p.Prev=lang["pager_prev"].ToString();
				p.Next=lang["pager_next"].ToString();
				p.Pages=lang["pager_pages"].ToString();

				Response.Write("<table width=95% align=center height=40><tr><td align=center>");
				Response.Write(p.Text);
				Response.Write("</td></tr></table>");
				
			}

		}
		public void BindAllNew(DataList dlAll)
		{
			DataTable dt=DTclass(); 
			DataView dv=new DataView(dt );
			dv.AllowDelete=true;
			// Only child classes of the current class whose cBind is 1 are listed.
			dv.RowFilter="parentid="+classID+" and cBind=1";
			dlAll.DataSource=dv;
			dlAll.DataBind();
		}
		public void dlAll_ItemBound(object sender,DataListItemEventArgs e)
		{
			// BindNum sets how many articles each child class shows.
			int myTopN=myConst.BindNum;
			System.Web.UI.WebControls.Repeater dl=(System.Web.UI.WebControls.Repeater)e.Item.FindControl("rpClass");
			if (dl!=null)
			{
				// The data key of the bound item is cast to int and used as the child class ID.
				int cid=(int)dlAll.DataKeys[e.Item.ItemIndex];
				DataView dv2;
				// DVtop is given the class ID, the count and a name built from "newsAllNew_" plus
				// the class ID.
				dv2=DVtop(cid,myTopN,"newsAllNew_"+cid);
				dl.DataSource=dv2;
				dl.DataBind();
			}

		}

	}
}

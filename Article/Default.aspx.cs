/*
 * Builds the site's home page by writing HTML straight into the response. It can write text
 * headlines, image headlines in several layouts, a two-level category navigation table, per-class
 * image lists, and a DataList of top-level classes whose items each bind their own short article
 * list. Page_Load prepares the shared page state (constants, style, member, language table) and
 * then zeroes the weekly and daily hit counters once their stored dates have passed. The render
 * methods read DataViews that are cached under names built from their arguments. DVheadline keeps
 * its results until LastUpdate reports a change newer than the cached copy.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Text;
using System.Web.UI.WebControls;
using Talradex;
using Talradex.Consts;
using Talradex.Member;
using Talradex.Time;
using Talradex.Encode;

namespace Article {
	/// <summary>
	/// Page class whose render methods call Response.Write directly, so their HTML appears wherever
	/// they are invoked during rendering rather than being returned as strings.
	/// </summary>
	public class Default : BasePage
	{
		/// <summary>
		/// Hidden on every load by Page_Load.
		/// </summary>
		public System.Web.UI.HtmlControls.HtmlTable	NotSupport;
		public System.Web.UI.WebControls.DataList dlAll;
		/// <summary>
		/// Created fresh for each request in Page_Load.
		/// </summary>
		public Talradex.Member.Member theMember ;
		/// <summary>
		/// The Init calls must come first, because myConst, style and the data objects they set up
		/// are used by ResetHits and by the render methods. ResetHits runs on every request but
		/// only reaches the database when its cached dates are missing or out of date.
		/// </summary>
		public void Page_Load(object sender, System.EventArgs E)
		{       
			InitPage();
			InitConst();
			InitStyle();
			NotSupport.Visible = false;
			theMember = NewMember();
			// Supplies the "no_news_match" and "read_detail" strings used by the render methods.
			lang = base.GetLanguage("default.aspx");
			ResetHits();
		}

		/// <summary>
		/// Writes up to topNum text headlines as bullet, bracketed class link, optional lock icon
		/// and title link. The cache name has the form "newsHeadline$" plus topNum, e.g.
		/// "newsHeadline$10", so each topNum value is cached separately.
		/// </summary>
		public void Headline(int topNum,int maxLength)
		{
			DataView dv;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("newsHeadline");
			sb.Append("$");
			sb.Append(topNum);
			dv = DVheadline(topNum,false,sb.ToString());

			int i = 0;
			for(int j=0; j < dv.Count;j++)
			{
				int classID = (int)dv[j]["classid"];
				string className = dv[j]["class"].ToString();
				string url  = dv[j]["aUrl"].ToString();
				int id  = (int)dv[j]["articleid"];
				string permitGroups  = dv[j]["permitgroups"].ToString();		
				bool highlight = (bool)dv[j]["highlight"];
				string title = dv[j]["title"].ToString();
				// An empty aUrl falls back to the local article page, e.g. id 42 in class 3 gives
				// "show.aspx?id=42&cid=3"; a non-empty aUrl is used as the link as it stands.
				if(url=="")	url = "show.aspx?id=" + id + "&cid=" + classID;
				Response.Write("<img src='"+ style.PicBullet + "' align=absmiddle>"); //列表图标
				Response.Write("[<a href=" + "list.aspx?cid=" + classID + ">" + className + "</a>] "); //栏目
				// ImgLock gets true when permitGroups is non-empty.
				Response.Write(ImgLock(permitGroups!="")); //需权限
				Response.Write("<a href='"+ url + "' ");
				if(myConst.OpenNews)Response.Write(" target='_blank'");				//链接
				if(highlight)Response.Write(" class=highlight");						//高亮
				// Titles longer than maxLength, as measured by StringLength, are shortened with
				// StringLeft. The full text is kept in the title attribute so it still shows on
				// hover.
				if(StringLength(title)>maxLength)
				{
					Response.Write(" title=\"");
					Response.Write(title);
					Response.Write("\" >");
					Response.Write(StringLeft(title,maxLength)); //截断过长的标题
				}
				else
				{
					Response.Write(" >");
					Response.Write(title);
				}
				Response.Write("</a><br>");
				i++;
			}
			// i ends equal to dv.Count, so the message appears only when the cached view is empty.
			if(i==0)Response.Write(lang["no_news_match"]);
		}
	
		/// <summary>
		/// Writes image headlines as a table whose layout is chosen by type. The cache name
		/// includes the type, e.g. "newsImgHeadline$4$horizon". The table is topNum*width wide for
		/// "horizon" (4 items at 150 gives 600), width for "verticle", and 100% for anything else.
		/// </summary>
		public void ImgHeadline(int topNum,string type,int width)
		{
			string img;
			DataView dv;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("newsImgHeadline");
			sb.Append("$");
			sb.Append(topNum);
			sb.Append("$");
			sb.Append(type);
			dv = DVheadline(topNum,true,sb.ToString());

			int i = 0;
			Response.Write("<table cellspacing=0 cellpadding=0 border=0 ");
			if(type == "horizon")
			{
				Response.Write("width=");
				Response.Write(topNum * width);
			}
			else if(type == "verticle")
			{
				Response.Write("width=");
				Response.Write(width);
			}
			else
				Response.Write("width=100%");
			Response.Write(">");
			for(int j=0; j < dv.Count;j++,i++)
			{
				string title = dv[j]["title"].ToString();
				int id = (int)dv[j]["articleid"];
				string titleimg = dv[j]["titleimg"].ToString();
				string url  = dv[j]["aUrl"].ToString();
				string permitgroups  = dv[j]["permitGroups"].ToString();		
				DateTime dateandtime = (DateTime)dv[j]["dateandtime"];
				string summary = dv[j]["summary"].ToString();
				string content = dv[j]["content"].ToString();
				int classID = (int)dv[j]["classid"];
				if(url=="")	url = "show.aspx?id=" + id + "&cid=" + classID;

				// "horizon" shares its branch with default, so an unrecognised type gets the
				// horizontal layout while the table tag above was written at 100% width.
				switch(type)
				{
					case "horizon":			//水平
					default:
						// DVheadline returns at most topNum rows, so only the first item (i = 0)
						// starts a row and every item lands in that one row.
						if(i%topNum == 0)Response.Write("</tr><tr align=center>");			//分行
						Response.Write("<td width=");
						Response.Write(width);
						Response.Write("%>");
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank'>");			//链接
						else Response.Write(">");
						Response.Write(FlashImg(titleimg));		//标题图片
						Response.Write("</a><br><span style='width:90%'>");
						Response.Write(ImgLock(permitgroups!=""));		//权限图片
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank'>");		//支持用户打开新窗口
						else Response.Write(">");
						Response.Write(title);										//新闻标题
						Response.Write("</a></span></td>");
						break;
					case "verticle":		//垂直
						Response.Write("<tr><td align=center>");
						img = FlashImg( titleimg );
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank'>");		//支持用户打开新窗口
						else Response.Write(">");
						Response.Write(img);
						Response.Write("</a><br><span style='width:90%'>");
						Response.Write(ImgLock(permitgroups!=""));
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank'>");		//支持用户打开新窗口
						else Response.Write(">");
						Response.Write(title);
						Response.Write("</a></span></td></tr>");
						break;
					// A title row spanning both columns comes first. Then the image takes 20% on
					// the left and the text takes 80% on the right. The text is the summary, or,
					// when that is empty, the content with its HTML removed by Encode.NoHtml; the
					// query limits content to its first 250 characters.
					case "summary_right":
						Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;");
						Response.Write("<img src='"+ style.PicBullet + "' align=absmiddle>");
						Response.Write(ImgLock(permitgroups!=""));
						Response.Write(title);
						Response.Write("</td></tr>");
						Response.Write("<tr><td width=20% style=padding:10px align=center>");
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank'>");
						else Response.Write(">");
						Response.Write(FlashImg(titleimg));
						Response.Write("</a></td><td width=80% style=padding:10px valign=top>");
						if(summary=="")Response.Write(Encode.NoHtml(content));else Response.Write(summary);
						Response.Write("<div style=width:100%;text-align:right><font class=gray>(");
						// Dates before midnight today are written plainly. Today's and later dates
						// are wrapped in the "time" class.
						if(dateandtime < DateTime.Today.Date) Response.Write(Time.FormatTime(dateandtime));
						else
						{
							Response.Write("<font class=time>");
							Response.Write(Time.FormatTime(dateandtime));
							Response.Write("</font> ");
						}
						Response.Write(")</font> ");
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank' ");
						Response.Write(">");
						Response.Write(lang["read_detail"]);
						Response.Write("</a> ");
						Response.Write("</div></td></tr>");
						break;
					// Mirror of summary_right: the text and date take the left 80% and the image
					// takes the right 20%.
					case "summary_left":
						Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;");
						Response.Write("<img src='"+ style.PicBullet + "' align=absmiddle>");
						Response.Write(ImgLock(permitgroups!=""));
						Response.Write(title);
						Response.Write("</td></tr>");
						Response.Write("<tr><td width=80% style=padding:10px valign=top>");
						if(summary=="")Response.Write(Encode.NoHtml(content));else Response.Write(summary);
						Response.Write("<div style=width:100%;text-align:right>");
						Response.Write("<font class=gray>(");
						if(dateandtime < DateTime.Today.Date) Response.Write(Time.FormatTime(dateandtime));
						else
						{
							Response.Write("<font class=time>");
							Response.Write(Time.FormatTime(dateandtime));
							Response.Write("</font> ");
						}
						Response.Write(")</font> ");
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank' ");
						Response.Write(">");
						Response.Write(lang["read_detail"]);
						Response.Write("</a> ");
						Response.Write("</div></td><td width=20% style=padding:10px align=center>");
						Response.Write("<a href='"+ url + "' ");
						if(myConst.OpenNews)Response.Write(" target='_blank'>");
						else Response.Write(">");
						Response.Write(FlashImg(titleimg));
						Response.Write("</a></td></tr>");
						break;
				}
			}
			Response.Write("</table>");
			if(i==0)Response.Write(lang["no_news_match"]);
		}
		/// <summary>
		/// Returns the headline rows for one topNum and mode, reusing the Hashtable stored under
		/// listCacheName, which holds "dv" and "createDate", while its createDate is later than
		/// LastUpdate(). A separate cache entry, HeadlineMinID, maps keys such as "10_False" to the
		/// smallest articleid from the last query.
		/// </summary>
		protected DataView DVheadline(int topNum,bool imgheadline,string listCacheName)
		{
			string key;
			DataSet ds = new DataSet();
			int minID;
			key = topNum + "_" + imgheadline;
			//先看看cache中是否有代表列表的dataview
			Hashtable listCache = (Hashtable)Cache[listCacheName];
			//假如cache已经更新了，不用重新检索
			if( ( listCache != null ) && ( (DateTime) listCache["createDate"] > LastUpdate() ) )
				return (DataView)listCache["dv"];
			//检索cache中maxid,缩短检索的资料量
			Hashtable indexCache = (Hashtable)Cache[CacheName.HeadlineMinID];
			if(indexCache == null) indexCache = new Hashtable();
			if(indexCache[key]==null) minID = 1;
			else minID = (int)indexCache[key];
			// This reassignment overrides the value read from indexCache, so every query filters
			// on articleid>=1 and the stored minimum does not narrow the search.
			minID = 1;
			//检索出数据
			if(imgheadline == false)
			{
				// Text headlines are rows with headline=-1 and imgnews=0, newest id first. The
				// right outer join keeps articles that have no matching Aclass row, and their
				// class name then prints as an empty string.
				myCommand.CommandText = "select top "+ topNum +" articleID, title, article.classid, Aclass.class, highlight, permitGroups, aUrl from Aclass right outer join article on article.classid=Aclass.classid where headline=-1 and imgnews=0 and articleid>="+ minID +" order by articleid desc";
			}
			else
			{
				// Image headlines need imgNews=-1 and headline=-1. There is no class join here, so
				// no class name column is returned; the fields the image layouts print are all
				// selected.
				myCommand.CommandText = "select top "+ topNum + " articleID, title, classid, titleImg, summary, dateandtime, left(content,250) as content, permitGroups, aUrl from article where imgNews=-1 and headline=-1 and articleid>="+ minID +"  order by articleid desc";
			}
			ConnOpen();
			// The DataSet is new, so the table filled here is Tables[0], which the rest of the
			// method reads.
			myAdapter.Fill(ds,"hl");
			//更新cache中的maxid,供以后缩短搜索条件
			if(ds.Tables[0].Rows.Count>0)
				minID = (int)ds.Tables[0].Rows[ds.Tables[0].Rows.Count-1]["articleid"];
			else
				minID = 1;
			if(indexCache[key]==null)indexCache.Add(key,minID);
			else indexCache[key] = minID;
			// The key is written back even when the result is empty, in which case it stores 1.
			Cache[CacheName.HeadlineMinID] = indexCache;
			//更新listCache
			if(listCache == null)
			{
				listCache = new Hashtable();
				listCache.Add("dv",ds.Tables[0].DefaultView);
				listCache.Add("createDate",DateTime.Now);
			}
			else
			{
				listCache["dv"] = ds.Tables[0].DefaultView;
				listCache["createDate"] = DateTime.Now;
			}
			// The same DataView object is stored in the cache and returned, so later requests
			// share it until LastUpdate moves past createDate.
			Cache[listCacheName] = listCache;
			return ds.Tables[0].DefaultView;
			
		}	


		/// <summary>
		/// Writes each top-level class with cInNav=1 as a header row spanning columns+1 cells. Its
		/// child classes with cInNav=1 follow in rows of `columns` cells, each row led by an empty
		/// indent cell.
		/// </summary>
		public void NavList(int columns)
		{
			DataTable dTable = DTclass();
			DataView dView = new DataView(dTable);
			dView.AllowDelete=true;
			dView.RowFilter="parentid=0 and cInNav=1";
			Response.Write("<table width=98% align=center cellspacing=0 cellpadding=3 border=0>");
			for(int i=0;i< dView.Count;i++)
			{	
				string cUrl=dView[i]["cUrl"].ToString();
				string cName = dView[i]["class"].ToString();
				int id=(int)dView[i]["classid"];
				Response.Write("<tr class='tdbg-dark'><td colspan=");
				Response.Write(columns+1);
				Response.Write("><img src='"+ style.PicNavBullet + "' align=absmiddle > <b><a href=\"");
				if(cUrl!="")Response.Write(cUrl);
				else 
				{
					Response.Write("list.aspx?cid=");
					Response.Write(id);
				}
				Response.Write("\">");
				Response.Write(cName);
				Response.Write("</a></b></td>");

				DataView dView2 = new DataView(dTable);
				dView2.AllowDelete=true;
				dView2.RowFilter="parentid=" + id+ " and cInNav=1";
				int j = 0;				//输出时使用的j，与循环无关
				//计算列宽
				float  fWidth = 100f/columns;
				int iWidth = (int)fWidth;
				for(int k=0;k< dView2.Count;k++)
				{
					string cUrl2=dView2[k]["cUrl"].ToString();
					string cName2 = dView2[k]["class"].ToString();
					int id2=(int)dView2[k]["classid"];
					// When the first child arrives, j is 0, so this also closes the header row;
					// each later multiple of columns starts a new indented row.
					if(j % columns == 0)Response.Write("</tr><tr><td></td>");
					j++;
					Response.Write("<td width=");
					//修改四舍五入带来的误差
					if(fWidth>iWidth)Response.Write(iWidth);
					else Response.Write(iWidth-1);
					Response.Write("%><a href=\"");
					if(cUrl2!="")Response.Write(cUrl2);
					else 
					{
						Response.Write("list.aspx?cid=");
						Response.Write(id2);
					}
					Response.Write("\">");
					Response.Write(cName2);
					Response.Write("</a></td>");
				}
				// Pads an unfilled last row with one spanning cell. For example, 5 children in 3
				// columns leave j%3 = 2, giving colspan 1 and width 33; 6 children in 4 columns
				// give colspan 2 and width 24*2 = 48.
				if(j % columns != 0) //不是整数倍则加空格
				{
					Response.Write("<td colspan=");
					Response.Write(columns - (j%columns));
					Response.Write(" width=");
					//修改四舍五入带来的误差
					if(fWidth>iWidth)Response.Write(iWidth *(columns - (j%columns)));
					else Response.Write((iWidth-1) *(columns - (j%columns)));
					Response.Write("%></td>");
				}
				Response.Write("</tr>");
			}
			Response.Write("</table>");
		}



		/// <summary>
		/// Lists the top image articles of one class. The cache name joins classID, topNum and
		/// showSummary, e.g. "newsimgtop7$6$True". cols, imgAlign and showHits are not in the name
		/// because they only change the rendering, not the rows.
		/// </summary>
		public void ImgTopList(int classID, int topNum, int cols, string imgAlign, bool showSummary, bool showHits)
		{
			DataView dv;
			int i = 0;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("newsimgtop");
			sb.Append(classID);
			sb.Append("$");
			sb.Append(topNum);
			sb.Append("$");
			sb.Append(showSummary);
			dv = DVimgTop(classID,topNum,sb.ToString());

			// Image-only mode draws a grid of 200-pixel cells.
			if(!showSummary)		//仅图片
			{
				Response.Write("<table cellpadding=2 cellspacing=0 border=0><tr align=center>");
				for(int j=0; j < dv.Count;j++)
				{
					string title = dv[j]["title"].ToString();
					int id = (int)dv[j]["articleid"];
					string titleimg = dv[j]["titleimg"].ToString();
					string url  = dv[j]["aUrl"].ToString();
					string permitgroups  = dv[j]["permitgroups"].ToString();
					int classid = (int)dv[j]["classid"];
					if(url=="")	url = "show.aspx?id=" + id + "&cid=" + classid;
					// A new row starts every cols items; with cols 3, items 0, 3 and 6 open rows.
					if(j%cols==0)Response.Write("</tr><tr align=center><td width=200>");	//列
					else Response.Write("<td width=200>");
					Response.Write("<a href='"+ url + "' ");
					if(myConst.OpenNews)Response.Write(" target='_blank'>");
					else Response.Write(">");
					Response.Write(FlashImg(titleimg));
					Response.Write("</a><br><span style='width:90%'>");
					Response.Write(ImgLock(permitgroups!=""));
					Response.Write("<a href='"+ url + "' ");
					if(myConst.OpenNews)Response.Write(" target='_blank'>");
					else Response.Write(">");
					Response.Write(title);
					Response.Write("</a></span></td>");
					i++;
				}
				Response.Write("</tr></table>");
			}
			else
			{
				Response.Write("<table width=100% cellspacing=0 cellpadding=0 border=0>");
				// Summary mode gives each article a title row plus an image and text row. The hits
				// column is read even when showHits is false.
				for(int j=0; j < dv.Count;j++,i++)
				{
					string title = dv[j]["title"].ToString();
					int id = (int)dv[j]["articleid"];
					string url  = dv[j]["aUrl"].ToString();
					string titleimg = dv[j]["titleimg"].ToString();
					string summary = dv[j]["summary"].ToString();
					string content = dv[j]["content"].ToString();
					string permitgroups  = dv[j]["permitGroups"].ToString();
					DateTime dateandtime = (DateTime)dv[j]["dateandtime"];
					int hits = (int)dv[j]["hits"];
					int classid = (int)dv[j]["classid"];
					if(url=="")	url = "show.aspx?id=" + id + "&cid=" + classid;
					// "left" puts the image on the left; any other value, including "right", puts
					// it on the right.
					switch(imgAlign)
					{
						case "left":			//图片居左，正文在右
							Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;<img src='"+ style.PicBullet + "' align=absmiddle>");
							Response.Write("<a href='"+ url + "' ");
							if(myConst.OpenNews)Response.Write(" target='_blank'>");
							else Response.Write(">");
							Response.Write(title);
							Response.Write("</a></td></tr>");
							Response.Write("<tr><td width=20% style=padding:10px align=center>");
							Response.Write("<a href='"+ url + "' ");
							if(myConst.OpenNews)Response.Write(" target='_blank'>");
							else Response.Write(">");
							Response.Write(FlashImg(titleimg));
							Response.Write("</a></td><td width=80% style=padding:10px valign=top>");
							if(summary=="")Response.Write(Encode.NoHtml(content));else Response.Write(summary);
							Response.Write("<div style=width:100%;text-align:right><font class=gray>(");
							if(dateandtime < DateTime.Today.Date) Response.Write(Time.FormatTime(dateandtime));
							else
							{
								Response.Write("<font class=time>");
								Response.Write(Time.FormatTime(dateandtime));
								Response.Write("</font> ");
							}
							// The hit count is appended after the date inside the same
							// parentheses, e.g. "(date,123)".
							if(showHits)
							{
								Response.Write(",<font class=hit>");
								Response.Write(hits);
								Response.Write("</font>");
							}
							Response.Write(")</font> ");
							Response.Write("<a href='"+ url + "' ");
							if(myConst.OpenNews)Response.Write(" target='_blank' ");
							Response.Write(">");
							Response.Write(lang["read_detail"]);
							Response.Write("</a> ");
							Response.Write("</div></td></tr>");
							break;
						case "right":			//图片居右，正文在左
						default:
							Response.Write("<tr><td colspan=2 class='summary-title'>&nbsp;<img src='"+ style.PicBullet + "' align=absmiddle>");
							Response.Write("<a href='"+ url + "' ");
							if(myConst.OpenNews)Response.Write(" target='_blank'>");
							else Response.Write(">");
							Response.Write(title);
							Response.Write("</a></td></tr>");
							Response.Write("<tr><td width=80% style=padding:10px valign=top>");
							if(summary=="") Response.Write(Encode.NoHtml(content));else Response.Write(summary);
							Response.Write("<div style=width:100%;text-align:right>");
							Response.Write("<font class=gray>(");
							if(dateandtime < DateTime.Today.Date) Response.Write(Time.FormatTime(dateandtime));
							else
							{
								Response.Write("<font class=time>");
								Response.Write(Time.FormatTime(dateandtime));
								Response.Write("</font> ");
							}
							if(showHits)
							{
								Response.Write(",<font class=hit>");
								Response.Write(hits);
								Response.Write("</font>");
							}
							Response.Write(")</font> ");
							Response.Write("<a href='"+ url + "' ");
							if(myConst.OpenNews)Response.Write(" target='_blank' ");
							Response.Write(">");
							Response.Write(lang["read_detail"]);
							Response.Write("</a> ");
							Response.Write("</div></td><td width=20% style=padding:10px align=center>");
							Response.Write("<a href='"+ url + "' ");
							if(myConst.OpenNews)Response.Write(" target='_blank'>");
							else Response.Write(">");
							Response.Write(FlashImg(titleimg));
							Response.Write("</a></td></tr>");
							break;	
					}
				}
				Response.Write("</table>");
			}
			if(i==0)Response.Write(lang["no_news_match"]);
		}
		/// <summary>
		/// Binds the top-level classes marked cBind=1 to the list passed in. dlAll_ItemBound reads
		/// DataKeys from the dlAll field, not from this parameter.
		/// </summary>
		public void BindAllNew(DataList dlAll)
		{
			DataTable dTable = DTclass();
			DataView dView = new DataView(dTable);
			dView.AllowDelete=true;
			dView.RowFilter="parentid=0 and cBind=1";
			dlAll.DataSource = dView;
			dlAll.DataBind();
		}
		public void dlAll_ItemBound(object sender,System.Web.UI.WebControls.DataListItemEventArgs e)
		{
			// BindNum is used as the number of articles fetched for each class.
			int cols = myConst.BindNum;

			Repeater rpClass		= (Repeater)e.Item.FindControl("rpClass");
			// FindControl returns null for items that lack an "rpClass" control; such items are
			// skipped.
			if(rpClass != null)
			{
				// The data key of the bound item is its class id. It also names the cache entry,
				// e.g. "newsAllNew_5".
				int currentID = (int)dlAll.DataKeys[e.Item.ItemIndex];
				DataView dv = DVtop(currentID,cols,"newsAllNew_" + currentID);
				rpClass.DataSource = dv;
				rpClass.DataBind();
			}
		}
		/// <summary>
		/// Loads the last reset dates from the cache, or from the first const row when either cache
		/// entry is missing. It then zeroes weekHits and dayHits whenever those dates have fallen
		/// behind.
		/// </summary>
		protected void ResetHits()
		{
			DateTime hitWeek,hitDay;
			if(Cache["newsHitweek"]==null || Cache["newsHitday"]==null)
			{
				myCommand.CommandText = "select top 1 hitweek, hitday from const";
				ConnOpen();
				myReader = myCommand.ExecuteReader();
				if(myReader.Read())
				{
					// Only the date part is kept, so the comparisons below ignore the time of day.
					hitWeek = myReader.GetDateTime(0).Date;
					hitDay = myReader.GetDateTime(1).Date;
				}
				else
				{
					// With no const row, both dates default to 2000-01-01, which makes both resets
					// below run.
					hitWeek = new DateTime(2000,1,1);
					hitDay = new DateTime(2000,1,1);
				}
				myReader.Close();
				Cache["newsHitweek"] = hitWeek;
				Cache["newsHitday"] = hitDay;
			}
			else
			{
				hitWeek = (DateTime)Cache["newsHitweek"];
				hitDay = (DateTime)Cache["newsHitday"];
			}
			//清除该周命中数
			if(hitWeek.AddDays((int)DateTime.Today.DayOfWeek) < DateTime.Today)
			{
				// OleDb binds "?" by position, so the parameter name has no effect. Parameters are
				// cleared afterwards because the command object is reused for the next statement.
				myCommand.CommandText = "update const set hitWeek = ?";
				myCommand.Parameters.Clear();
				myCommand.Parameters.AddWithValue("@hitWeek", DateTime.Today);
				ConnOpen();
				myCommand.ExecuteNonQuery();
				myCommand.Parameters.Clear();
				myCommand.CommandText = "update article set weekHits = 0 where weekhits>0";
				myCommand.ExecuteNonQuery();
				Cache["newsHitweek"] = DateTime.Today;
				// Dropped because the weekly counts it was based on have just been zeroed.
				Cache.Remove(CacheName.HotWeekMinHits);
			}
			//清除当日命中数
			if(DateTime.Today - hitDay >TimeSpan.Zero)
			{
				myCommand.CommandText = "update const set hitDay = ?";
				myCommand.Parameters.Clear();
				myCommand.Parameters.AddWithValue("@hitDay", DateTime.Today);
				ConnOpen();
				myCommand.ExecuteNonQuery();
				myCommand.Parameters.Clear();
				myCommand.CommandText = "update article set dayHits=0 where dayhits>0";
				myCommand.ExecuteNonQuery();
				Cache["newsHitday"] = DateTime.Today;
				// Dropped for the same reason as the weekly entry, after dayHits is zeroed.
				Cache.Remove(CacheName.HotDayMinHits);
			}
		}	    
	}
}

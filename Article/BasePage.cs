/*
 * Serves as the base for news pages: it loads site settings, takes the current class from the
 * query string, and wires one OLE DB connection, command and adapter that every later query
 * reuses. The class table, style table, language strings and ranked article lists are held in the
 * ASP.NET cache, and the helpers render navigation bars, breadcrumb paths, class trees and top
 * lists directly into the response. InitConst writes StyleID into myConst, and the parameterless
 * InitStyle reads it, so calling InitConst first lets the class hierarchy pick the style. The
 * connection opens lazily on the first query and closes in Page_Unload.
 */
namespace Article
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Collections;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Talradex.Consts;
	using Talradex.Member;
	using Talradex.Time;

	/// <summary>
	/// Every data helper shares one connection, command and adapter, so a caller sets
	/// myCommand.CommandText just before each Fill or ExecuteReader call; one query can't be kept
	/// pending while another is built.
	/// </summary>
	public class BasePage : System.Web.UI.Page 
	{
		/// <summary>
		/// Filled by InitStyle; until then the picture paths used by TopList, ClassTree, ImgNew and
		/// ImgLock are whatever NewsStyle starts with.
		/// </summary>
		public NewsStyle		style = new NewsStyle();
		/// <summary>
		/// A per-request instance built in Page_Init, which InitConst then overwrites with
		/// class-specific settings.
		/// </summary>
		public MyConst			myConst;
		/// <summary>
		/// Current class from the query string "cid" (or "classid"); 0 when it is absent or not an
		/// integer, and the helpers treat 0 as the whole site.
		/// </summary>
		public int classID;
		/// <summary>
		/// Tracks whether myConnection is open, so ConnOpen and ConnClose can be called any number
		/// of times without opening or closing twice.
		/// </summary>
		protected bool		_connOpened=false;

		public Literal  CopyRight;
		/// <summary>
		/// Indexed by TopList, ImgNew and ImgLock, so it must hold a string table (for example one
		/// from GetLanguage) before they run.
		/// </summary>
		public Hashtable	lang;
		/// <summary>
		/// The three "new" icon tags are built lazily by ImgNew on first use and reused for the
		/// rest of the request.
		/// </summary>
		protected string	imgNew1;
		protected string	imgNew2;
		protected string	imgNew3;
		/// <summary>
		/// Lock icon tag built lazily by ImgLock.
		/// </summary>
		protected string	imgLock;


		/// <summary>
		/// Its connection string is set in Page_Init, so no query can run before Page_Init.
		/// </summary>
		public OleDbConnection myConnection = new OleDbConnection();
		public OleDbCommand myCommand = new OleDbCommand();
		/// <summary>
		/// Its SelectCommand is pointed at myCommand in Page_Init, so each Fill runs whatever text
		/// was last set on myCommand.
		/// </summary>
		public OleDbDataAdapter myAdapter=new OleDbDataAdapter();
		public OleDbDataReader myReader;

		protected bool ConnOpened
		{
			get{return _connOpened;}
			set{_connOpened=value;}
		}
		

		#region 页面初始化
		public void Page_Init(object sender, EventArgs e)
		{
			//须先初始化参数 
			myConst=(MyConst)Cache[CacheName.Const];
			// On a cache miss the settings are built from the site folder and a separate instance
			// is cached, tied to config.cs so editing that file evicts it. Each request then works
			// on its own instance, so InitConst's writes never land on the cached object.
			if(myConst==null)
			{
				myConst=new MyConst(MapPath(""));
				Cache.Insert(
					CacheName.Const, 
					new MyConst(myConst), 
					new System.Web.Caching.CacheDependency(Server.MapPath("config.cs"))
					); 
			}
			else
				myConst=new MyConst(myConst);

			//当前类别
			string cid=Request.QueryString["cid"]!=null?Request.QueryString["cid"]:Request.QueryString["classid"];
			// TryParse leaves classID at 0 on failure, and the explicit reset also covers a
			// missing parameter; for example "cid=abc" gives 0.
			if(cid==null || !int.TryParse(cid,out classID))
				classID=0;

			//准备数据库
			myAdapter.SelectCommand=myCommand;

			Response.Write("<!----------------------------------------------\n\n");
			Response.Write("	Powered by DvNews\n");
			Response.Write("	http://www.talradex.net/\n\n");
			Response.Write("-------------------------------------------------->");

			// Only the connection string is set here; the connection itself stays closed until the
			// first ConnOpen.
			myConnection.ConnectionString=myConst.ConnString;
			myCommand.Connection=myConnection;

		}

		//卸载页面
		public virtual void Page_Unload(object sender, EventArgs e)
		{
			// Closes the connection opened lazily by any helper during the request.
			ConnClose();
		}

		//打开数据库
		public void ConnOpen()
		{
			if(!ConnOpened)
			{
				// The flag is set before Open, so a repeated ConnOpen call in the same request
				// does nothing.
				ConnOpened=true;
				myConnection.Open();
			}
		}

		//关闭数据库
		public void ConnClose()
		{
			if(ConnOpened)
			{
				ConnOpened=false;
				myConnection.Close();
			}
		}

		//基本的初始化
		protected void InitPage()
		{
			CopyRight.Text=myConst.Footer + myConst.Copyright;
		}

		//根据表格取得语言设置
		public Hashtable GetLanguage(string tableName)
		{
			// A single cached Hashtable maps table name to its string table, so each language
			// section is loaded from the XML file only once until that file changes.
			Hashtable hlang;
			hlang=(Hashtable)Cache[CacheName.Language];
			if(hlang==null)
				hlang=new Hashtable();
			//在Hashtable中查找，看有没有
			if(!hlang.Contains(tableName))
			{
				Hashtable t=new Hashtable();
				DataSet ds=new DataSet();

				//从语言文件中装载
				ds.ReadXml(Server.MapPath(myConst.LanguageFile));
				// The language file is an XML DataSet; the named table is expected to have exactly
				// one row whose column names are the string keys.
				DataTable dt=ds.Tables[tableName];

				if(dt.Rows.Count==1)
				{
					DataRow r=dt.Rows[0];
					for(int i=0;i<dt.Columns.Count;i++)
						t.Add(dt.Columns[i].ColumnName,r[i]);
				}

				// Keys from the shared "base" table fill in only names the specific table lacks,
				// so page-specific strings override base ones.
				dt=ds.Tables["base"];
				if(dt.Rows.Count==1)
				{
					DataRow r=dt.Rows[0];
					for(int i=0;i<dt.Columns.Count;i++)
					{
						string n=dt.Columns[i].ColumnName;
						if(!t.Contains(n))
							t.Add(n,r[i]);
					}
				}

				hlang.Add(tableName,t);
				// Re-inserting with a dependency on the language file evicts every cached section
				// once that file is edited.
				Cache.Insert(
					CacheName.Language, 
					hlang, 
					new System.Web.Caching.CacheDependency(Server.MapPath(myConst.LanguageFile))
					); 
			}
			return (Hashtable)hlang[tableName];
		}

		//在初始页面时处理
		protected void InitConst()
		{
			// Class-specific settings apply only when a real class is selected; with classID 0 the
			// site defaults in myConst are kept.
			if(classID<1) return;
			DataTable dt=DTclass();

			//找出所有的父类
			DataView dv1=new DataView(dt);
			dv1.AllowDelete=true;
			// ppath holds the comma-separated IDs of a class's ancestors, empty for a top-level
			// class.
			dv1.RowFilter="classid=" + classID;

			string	ppath;
			if (dv1.Count == 1)
				ppath=dv1[0]["ppath"].ToString();
			else
				return;

			// Appending the class's own ID gives its full chain; for example class 7 with ppath
			// "1,3" becomes "1,3,7".
			if(ppath=="")
				ppath=classID.ToString();
			else
				ppath += ","+classID;

			dv1.RowFilter="classID in (" + ppath + ")";
			// Sorting deepest first puts the class itself ahead of its parent and grandparent, so
			// each loop below takes the nearest non-empty value; with chain 1,3,7 the order is 7,
			// 3, 1.
			dv1.Sort="depth desc";

			//从子到父的处理
			myConst.BindNum=(int)dv1[0]["cBindNum"];
			for(int i=0;i<dv1.Count;i++)
			{
				string p=dv1[i]["newsad"].ToString();
				if(p!="")
				{
					myConst.NewsAd=p;
					break;
				}
			}

			for(int i=0;i<dv1.Count;i++)
			{
				// For numeric settings, 0 or less means "not set here", and the search moves on to
				// the next ancestor.
				int n=(int)dv1[i]["liststyle"];
				if(n>0)
				{
					myConst.ListStyle=n;
					break;
				}
			}

			for(int i=0;i<dv1.Count;i++)
			{
				string p=dv1[i]["headad"].ToString();
				if(p!="")
				{
					myConst.HeadAd=p;
					break;
				}
			}

			for(int i=0;i<dv1.Count;i++)
			{
				string p=dv1[i]["logo"].ToString();
				if(p!="")
				{
					myConst.Logo=p;
					break;
				}
			}

			for(int i=0;i<dv1.Count;i++)
			{
				int n=(int)dv1[i]["styleid"];
				if(n>0)
				{
					myConst.StyleID=n;
					break;
				}
			}
		}

		//初始化。根据styleid装载style信息
		protected void InitStyle(int styleid)
		{
			DataTable dt=DTstyle();
			DataView dv1=new DataView(dt);
			dv1.AllowDelete=true;
			// A style ID that has no row in the cached table falls back to the row flagged as
			// default, the same as when no ID is given.
			if(styleid>0)
			{
				dv1.RowFilter="id=" + styleid;
				if(dv1.Count<1)
					dv1.RowFilter="isdefault=1";
			}
			else
				dv1.RowFilter="isdefault=1";

			// If not even a default row exists, style keeps its earlier values.
			if(dv1.Count>0)
			{
				style.Name=dv1[0]["name"].ToString();
				style.Css=dv1[0]["css"].ToString();
				style.PicNew1=dv1[0]["PicNew1"].ToString();
				style.PicNew2=dv1[0]["PicNew2"].ToString();
				style.PicNew3=dv1[0]["PicNew3"].ToString();
				style.PicBullet=dv1[0]["PicBullet"].ToString();
				style.PicNavBullet=dv1[0]["PicNavBullet"].ToString();
				style.PicVclassBullet=dv1[0]["PicVclassBullet"].ToString();
				style.PicVclassClose=dv1[0]["PicVclassClose"].ToString();
				style.PicVclassOpen=dv1[0]["PicVclassOpen"].ToString();
				style.PicLock=dv1[0]["PicLock"].ToString();
				style.PicImg=dv1[0]["PicImg"].ToString();
				style.PicHeadline=dv1[0]["PicHeadline"].ToString();
				style.PicMore=dv1[0]["PicMore"].ToString();
				style.PicNavSeparator=dv1[0]["PicNavSeparator"].ToString();
			}
		}
		
		//装载缺省的styleid
		protected void InitStyle()
		{
			InitStyle(myConst.StyleID);
		}

		//装载包括被引用的所有风格
		private  DataTable DTstyle()
		{
			DataTable dt=(DataTable)Cache[CacheName.Style];

			if(dt==null)
			{
				DataSet dts=new DataSet();
				// Only styles that are the default or used by some class are loaded, which keeps
				// the cached table small.
				myCommand.CommandText="select * from style where isdefault=-1 or id in(select distinct styleid from Aclass)";
				ConnOpen();
				myAdapter.Fill(dts,"style");
				// The table is copied out of the DataSet, and the copy is what gets cached, so
				// clearing the DataSet afterwards leaves the cached rows intact.
				dt=dts.Tables[0].Copy();

				dts.Clear();
				// This entry has no expiry or dependency, so style edits show up only after the
				// entry is removed elsewhere or the application restarts.
				Cache[CacheName.Style]=dt;
			}

			return dt;
		}
		
		//生成导航条
		public void ClassList(string divider)
		{
			DataTable dt=DTclass();
			DataView dvPop=new DataView(dt);

			StringBuilder sbHtml=new StringBuilder();
			StringBuilder sbScript=new StringBuilder();
			int n=0;

			// The script holds one JavaScript array of submenu links per top-level class that has
			// bar children; it is written before the HTML, so the arrays exist when the mouseover
			// handlers run.
			sbScript.Append("<script language=javascript1.2>\n");

			dvPop.AllowDelete=true;
			// Only top-level classes flagged for the bar appear, in the table's orderID order.
			dvPop.RowFilter="parentid=0 and cInBar=1";
			for(int i=0;i<dvPop.Count;i++)
			{
				string cUrl=dvPop[i]["cUrl"].ToString();
				string className=dvPop[i]["class"].ToString();
				int cid=(int)dvPop[i]["classid"];
				if(i>0)
					sbHtml.Append(divider);
				sbHtml.Append("<a href=\"");
				// A class with its own URL links there, and only classes without one can be marked
				// as the current class.
				if(cUrl!="")
				{
					sbHtml.Append(cUrl);
					sbHtml.Append("\" class='navlink' ");
				}
				else
				{
					sbHtml.Append("list.aspx?cid=");
					sbHtml.Append(cid);
					if(classID==cid)
						sbHtml.Append("\" class='thisclass' ");
					else
						sbHtml.Append("\" class='navlink' ");
				}

				DataView dvTmp=new DataView(dt);
				dvTmp.AllowDelete=true;
				// Children of this class that are also flagged for the bar become its drop-down
				// entries.
				dvTmp.RowFilter="parentid=" + cid + " and cInBar=1";
				if(dvTmp.Count>0)
				{
					// n counts only classes that have a submenu, so linkset indexes stay
					// consecutive; if the first and third bar classes have children, they get
					// linkset[0] and linkset[1].
					sbScript.Append("linkset[");
					sbScript.Append(n);
					sbScript.Append("]=new Array()\n");
					for(int j=0;j<dvTmp.Count;j++)
					{
						string cUrlT=dvTmp[j]["cUrl"].ToString();
						int cidT=(int)dvTmp[j]["classid"];
						string classNameT=dvTmp[j]["class"].ToString();
						sbScript.Append("linkset[");
						sbScript.Append(n);
						sbScript.Append("][");
						sbScript.Append(j);
						sbScript.Append("]='<div class=\"menuitems\"><a href=\"");
						if(cUrlT!="")
							sbScript.Append(cUrlT);
						else
						{
							sbScript.Append("list.aspx?cid=");
							sbScript.Append(cidT);
						}
						sbScript.Append("\">");
						sbScript.Append(classNameT);
						sbScript.Append("</a></div>'\n");
					}
					// The link is given the same index n it just filled, so showmenu opens the
					// matching array.
					sbHtml.Append(" onmouseover=showmenu(event,");
					sbHtml.Append(n);
					sbHtml.Append(",1,false) onmouseout=delayhidemenu() ");
					n++;
				}
				sbHtml.Append(">");
				sbHtml.Append(className);
				sbHtml.Append("</a>");

			}
			sbScript.Append("</script>");

			Response.Write(sbScript.ToString());
			Response.Write(sbHtml.ToString());

		}
	
		//装载类别表格
		protected DataTable DTclass()
		{
			DataSet dts=new DataSet();
			DataTable dt;
			string cacheName=CacheName.Class;
			dt=(DataTable)Cache[cacheName];

			if(dt==null)
			{
				// The whole class table is loaded once and cached; every class lookup (navigation,
				// paths, trees, child IDs, update times) filters this cached copy instead of
				// querying again.
				myCommand.CommandText="select classID,class,articlenum,imgnewsnum,newsad,headad,logo,liststyle,styleid, lastupdate, orderid, parentid, ppath, depth, child, cUrl, canAdd, cInBar, cInNav, cBind, cBindNum, lastNode, newsTempid, cTempid from Aclass order by orderID";
				ConnOpen();
				myAdapter.Fill(dts,"class");
				dt=dts.Tables[0].Copy();
				Cache[cacheName]=dt;
				dts.Clear();
			}

			return dt;
		}

		//新闻排行
		public void TopList(int classID,int topicID,string type,int topNum,int maxLength,bool showClass,bool showHits,bool showDate,bool showNew,bool showAuthor)
		{
			// n counts the items printed, so that an empty list shows the "no news" text.
			int n=0;
			DataView dv;

			StringBuilder sbCache=new StringBuilder();
			// The list-cache key joins class, topic, list type, the hits flag and count with "$",
			// for example "newstop5$0$hot$True$10$". Calls that differ in any of these get
			// separate cached lists.
			sbCache.Append("newstop");
			sbCache.Append(classID);
			sbCache.Append("$");
			sbCache.Append(topicID);
			sbCache.Append("$");
			sbCache.Append(type);
			sbCache.Append("$");
			sbCache.Append(showHits);
			sbCache.Append("$");
			sbCache.Append(topNum);
			sbCache.Append("$");

			//装载新闻
			dv=DVtop(classID ,topicID ,topNum ,type ,showHits ,sbCache.ToString()); 

			//打印新闻标题
			for(int i=0;i<dv.Count;i++)
			{
				string className=(string)dv[i]["class"];
				int cid=(int)dv[i]["classid"];
				// A non-empty permitGroups marks a members-only article and draws the lock icon.
				string permitGroups=dv[i]["permitGroups"].ToString();
				string aUrl=dv[i]["aUrl"].ToString();
				int id=(int)dv[i]["articleid"];
				bool highlight=(bool)dv[i]["highlight"];
				string title=(string)dv[i]["title"];
				string writer=dv[i]["writer"].ToString();
				DateTime datetime=(DateTime)dv[i]["dateandtime"];
				int hits=(int)dv[i]["hits"];

				Response.Write("<img src='");
				Response.Write(style.PicBullet);
				Response.Write("' align=absmiddle>");

				if(showClass)
				{
					Response.Write("[<a href='");
					Response.Write("list.aspx?cid=");
					Response.Write(cid.ToString());
					Response.Write("'>");
					Response.Write(className);
					Response.Write("</a>] ");
				}

				Response.Write(ImgLock(permitGroups!=""));

				Response.Write("<a href='");
				// Articles without their own URL link to show.aspx with both article and class
				// IDs.
				if(aUrl=="")
				{
					Response.Write("show.aspx?id=");
					Response.Write(id.ToString());
					Response.Write("&cid=");
					Response.Write(cid.ToString());
				}
				else
					Response.Write(aUrl);

				Response.Write("' ");

				if(myConst.OpenNews)
					Response.Write(" target='_blank'");
				if(highlight)
					Response.Write(" class=highlight");
				// Length is compared in bytes (see StringLength). Titles longer than maxLength are
				// shortened, and the full title goes in the tooltip.
				if(StringLength(title)>maxLength)
				{
					Response.Write(" title=\"" + title + "\" >");
					Response.Write(StringLeft(title,maxLength));
				}
				else
				{
					Response.Write(" >" + title);
				}
				Response.Write("</a>");
		
				// With both hits and date on, the gray bracket shows the optional author, the date
				// and the hit count; the later branches show only hits or only the date.
				if(showHits && showDate!=false)
				{
					Response.Write("&nbsp; <font class=gray>(");
					if(showAuthor && writer!="")
					{
						Response.Write("<font class=author>");
						Response.Write(writer);
						Response.Write("</font>");
						Response.Write(",");
					}
					// Items dated today get the extra "time" class; earlier items print the date
					// plainly.
					if(datetime<DateTime.Today)
						Response.Write(Time.FormatTime(datetime,myConst.DateFormat));
					else
					{
						Response.Write("<font class=time>");
						Response.Write(Time.FormatTime(datetime,myConst.DateFormat));
						Response.Write("</font>");
					}
					Response.Write(",<font class=hit>");
					Response.Write(hits);
					Response.Write("</font>)</font>");
				}
				else if(showHits)
				{
					Response.Write("&nbsp; <font class=gray>(");
					Response.Write("<font class=hit>");
					Response.Write(hits);
					Response.Write("</font>)</font>");
				}
				else if(showDate)
				{
					Response.Write("&nbsp; <font class=gray>(");
					if(datetime<DateTime.Today)
						Response.Write(Time.FormatTime(datetime,myConst.DateFormat));
					else
					{
						Response.Write("<font class=time>");
						Response.Write(Time.FormatTime(datetime,myConst.DateFormat));
						Response.Write("</font>");
					}
					Response.Write(")</font>");
				}
				if(showNew)
					Response.Write(ImgNew(datetime));

				Response.Write("<br>");
				n++;
			}

			if(n==0)
				Response.Write(lang["no_news_match"]);
		}

		//统一的过程以装载各式风格，使用Cache记指针以缓解数据读取量的问题
		protected DataView DVtop(int classid,int topicid,int topnum,bool imgtop,string texttype,bool textshowhits,string listCacheName)
		{
			string cacheName;
			string sqlWhat,sqlOrder,FieldName;
			StringBuilder sql=new StringBuilder();
			DataSet ds=new DataSet();
			DataTable dt;
			int minHits;
			Hashtable ht;
			Hashtable htCache;

			// Key for the threshold cache; the list type is not part of it because each type uses
			// its own threshold cache entry chosen below.
			string key=classid.ToString() + "_" + topicid + "_" + topnum + "_" + imgtop + "_";

			//第一件事是读出这个Cache中的数据
			ht=(Hashtable)Cache[listCacheName];

			//是不是需要刷新了？
			if(ht!=null && (DateTime)ht["createDate"]>LastUpdate(classid))
			{
				dt=(DataTable)ht["dt"];
				return dt.DefaultView;
			}

			//准备SQL Select中的列名
			if(imgtop)
			{
				cacheName=CacheName.NewMinID;
				sqlWhat="hits";
				sqlOrder="articleid desc";
				FieldName="articleid";
			}
			else
				switch(texttype)
				{
					case "new":
						cacheName=CacheName.NewMinID;
						sqlWhat="hits";
						sqlOrder="articleid desc";
						FieldName="articleid";
						break;
					case "hot":
						cacheName=CacheName.HotMinHits;
						sqlWhat="hits";
						sqlOrder="hits desc, articleid desc";
						FieldName="hits";
						break;
					case "dayhot":
						cacheName=CacheName.HotDayMinHits;
						sqlWhat="dayhits";
						sqlOrder="dayhits desc, articleid desc";
						FieldName="dayhits";
						break;
					case "weekhot":
						cacheName=CacheName.HotWeekMinHits;
						sqlWhat="weekhits";
						sqlOrder="weekhits desc, articleid desc";
						FieldName="weekhits";
						break;
					default:
						cacheName=CacheName.NewMinID;
						sqlWhat="hits";
						sqlOrder="articleid desc";
						FieldName="articleid";
						break;
				}

			//确定起始ID
			htCache=(Hashtable)Cache[cacheName];
			if(htCache==null)
				htCache=new Hashtable();
			// The threshold is the field value of the last row of the previous result. For a list
			// with no stored threshold it starts at 1, which leaves out rows whose field is below
			// 1.
			if(!htCache.Contains(key)) 
				minHits=1;
			else
				minHits=(int)htCache[key];

			//准备Sql语句
			//top xx
			sql.Append("select top ");
			sql.Append(topnum);

			//列名
			if(imgtop)
			{
				sql.Append(" articleID, title, classid, titleimg, dateandtime, hits , summary, permitGroups, writer, aUrl " );
				sql.Append(", left(content,250) as content ");
				// The picture list reads article alone, takes only picture articles and returns
				// the first 250 characters of content.
				sql.Append(" from article where imgnews=-1 and ");
			}
			else
			{
				sql.Append(" title, articleID, dateandtime, highlight, permitGroups, writer, aUrl, ");
				sql.Append(sqlWhat);
				sql.Append(" as hits");
				// The text list right-joins Aclass so that each article row brings its class name.
				sql.Append(", class, article.classid from Aclass right join");
				sql.Append("  article on Aclass.classID=article.classID ");
				sql.Append(" where ");
			}

			// For example "hot" with a stored threshold of 40 adds "hits>=40". The top N rows can
			// only lie at or above the lowest value of the previous top N, so this narrows the
			// scan.
			sql.Append(FieldName);
			sql.Append(">=");
			sql.Append(minHits);

			//从哪个表中取所包括的列
			if(classid>0)
			{
				//取所有的子类别
				sql.Append(" and article.classID in (");
				// A class selects itself plus all of its descendants; a topic is used only when no
				// class is given.
				sql.Append(ChildIDs(classid));
				sql.Append(")");
			}
			else
				if(topicid>0)
				{
					//根据TopicID
					sql.Append(" and article.topicID=" + topicid);
				}

			//排序
			sql.Append(" order by ");
			sql.Append(sqlOrder);

			myCommand.CommandText=sql.ToString();

			//取数据库
			ConnOpen();
			myAdapter.Fill(ds,"top");

			//重新设定应该开始的新闻ID
			if(ds.Tables["top"].Rows.Count>0)
			{
				// The new threshold is the last (lowest-ranked) row's value: the smallest article
				// ID for newest lists, otherwise the ranked count aliased as "hits". An empty
				// result resets it to 1.
				if(texttype=="new" || imgtop )
					minHits=(int)ds.Tables["top"].Rows[ds.Tables["top"].Rows.Count-1]["articleid"];
				else
					minHits=(int)ds.Tables["top"].Rows[ds.Tables["top"].Rows.Count-1]["hits"];
			}
			else
			{
				minHits=1;
			}

			//将ID和点击数写入Cache
			if(htCache[key]==null)
				htCache.Add(key,minHits);
			else
				htCache[key]=minHits;
			Cache[cacheName]=htCache;

			//准备好要Cache的数据（文章列表）
			dt=ds.Tables["top"].Copy();
			ds.Clear();
			if(ht==null)
			{
				ht=new Hashtable();
				ht.Add("dt",dt);
				ht.Add("createDate",DateTime.Now);
			}
			else
			{
				ht["dt"]=dt;
				ht["createDate"]=DateTime.Now;
			}

			// Lists that show hits or rank by hits expire after CacheTime seconds because their
			// counts change; other lists stay until LastUpdate shows them stale.
			if(textshowhits || texttype.ToLower().IndexOf("hot")>=0)
				Cache.Insert(listCacheName,ht,null,DateTime.Now.AddSeconds(myConst.CacheTime),TimeSpan.Zero);
			else
				Cache[listCacheName]=ht;

			//返回DataView方便用户进行合并等操作
			return dt.DefaultView;
		}

		//取得DataView，错误的传递参数也能正确的处理
		protected DataView DVtop(int classid,int topicid,int topnum,string type,bool showhits,string listCacheName)
		{
			// Text list with no picture filter.
			return DVtop(classid,topicid,topnum,false,type,showhits,listCacheName);
		}

		protected DataView DVtop(int classid,int topnum,string type,bool showhits,string listCacheName)
		{
			// Text list by class only, with no topic.
			return DVtop(classid,0,topnum,false,type,showhits,listCacheName);
		}

		protected DataView DVtop(int classid,int topnum,string listCacheName)
		{
			// Newest text list by class, without hit counts.
			return DVtop(classid,0,topnum,false,"new",false,listCacheName);
		}

		protected DataView DVimgTop(int classid,int topicid,int topnum,string listCacheName)
		{
			// Picture list; the list type is ignored because imgtop picks the "new" settings.
			return DVtop(classid,topicid,topnum,true,"",false,listCacheName);
		}

		protected DataView DVimgTop(int classid,int topnum,string listCacheName)
		{
			return DVtop(classid,0,topnum,true,"",false,listCacheName);
		}

		#endregion

		#region 辅助函数


		//取得最新的时间。因为当本栏目或子栏目有修改时，本栏目的最新文章时间也应变化
		protected DateTime LastUpdate(int classid)
		{
			if(classid>0)
			{
				// Per-class update times come from the lastUpdate column of the cached class
				// table, keyed by class ID.
				Hashtable dT=(Hashtable)Cache[CacheName.ClassLastUpdate];

				if(dT==null)
				{
					dT=new Hashtable();

					DataTable dt=DTclass();
					foreach(DataRow r in dt.Rows)
					{
						dT.Add(r["classid"],r["lastUpdate"]);
					}
				}

				// The class must exist in the class table; the result is the stored lastUpdate
				// value.
				return (DateTime)dT[classid];
			}

			// Site-wide time: the first call stores the current time, and later calls return that
			// stored value until it is changed.
			if(Cache[CacheName.LastUpdate]==null)
			{
				Cache[CacheName.LastUpdate]=DateTime.Now;
				return DateTime.Now;
			}
			else
				return (DateTime)Cache[CacheName.LastUpdate];
		}

		protected DateTime LastUpdate()
		{
			return LastUpdate(0);
		}

		//取得子类列表
		protected string ChildIDs(int classid) 
		{
			Hashtable h;

			h=(Hashtable)Cache[CacheName.ChildIDs];
			if(h==null)
				h=new Hashtable();

			// The result is a comma-separated ID list beginning with the class itself, for example
			// "3" for a class without children.
			if(!h.Contains(classid))
			{
				DataTable dt=DTclass();
				DataView dv = new DataView(dt);
				string	ppath;
				string	ret=classid.ToString();
				int child=0;

				dv.AllowDelete=true;
				dv.RowFilter="classid=" + classid;
				if (dv.Count == 1)
				{
					child=(int)dv[0]["child"];
					ppath=dv[0]["ppath"].ToString();
					if(child>0)
					{
						if(ppath=="")
							ppath=classid.ToString();
						else
							ppath += ","+classid;
						// Descendants have a ppath equal to the class's full chain or starting
						// with it followed by a comma. For class 3 with ppath "1" this matches
						// "1,3" and "1,3,%", giving "3,8,9" if 8 and 9 lie below it.
						dv.RowFilter = "ppath='" + ppath + "' or ppath like '" + ppath+ ",%'";
						for (int i = 0; i < dv.Count; i++)
							ret+=","+dv[i]["classid"];
					}
				}
				h.Add(classid,ret);
			}
			return h[classid].ToString();
		}

		//取得当前页子类列表
		protected string ChildIDs()
		{
			return ChildIDs(classID);
		}

		//取得导航条
		public string StepPath(int classid,string home) 
		{
			string	ppath;
			StringBuilder sb=new StringBuilder();
			DataTable dt=DTclass();
			DataView dv = new DataView(dt);
			dv.AllowDelete=true;

			// The home link comes first; an unknown class returns just that link.
			sb.Append("<a href='default.aspx'>");
			sb.Append(home);
			sb.Append("</a>");
			dv.RowFilter="classid=" + classid;
			if(dv.Count!=1)
				return sb.ToString();
			ppath=dv[0]["ppath"].ToString();

			if(ppath=="")
				ppath=classid.ToString();
			else
				ppath += ","+classid;

			// The filter selects the class and its ancestors, and the links come in the class
			// table's orderID order.
			dv.RowFilter="classid in (" + ppath + ")";

			for(int i=0;i<dv.Count;i++)
			{
				sb.Append(" → ");
				sb.Append("<a href='list.aspx?cid=");
				sb.Append(dv[i]["classid"]);
				sb.Append("'>");
				sb.Append(dv[i]["class"]);
				sb.Append("</a>");
			}
			return sb.ToString();
		}

		public string StepPath(int classid)
		{
			return StepPath(classid,myConst.SiteName);
		}

		public string StepPath()
		{
			return StepPath(classID);
		}

		//类别树
		public string ClassTree(int classid,string folderClose,string folderOpen) 
		{
			int parentid,child,depth;
			int cid;
			string cUrl,className,ppath;
			int articleNum;
			bool lastNode;
			StringBuilder sb=new StringBuilder();
			DataTable dt=DTclass();
			DataView dv = new DataView(dt);
			dv.AllowDelete=true;
			// Class 0 shows the top level. A class with children shows its children and its
			// siblings (top-level classes when it has no parent).
			if(classid==0)
				dv.RowFilter="parentid=0";
			else
			{
				dv.RowFilter="classid=" + classid;
				if(dv.Count!=1)
					return sb.ToString();
				parentid=(int)dv[0]["parentid"];
				child=(int)dv[0]["child"];
				ppath=(string)dv[0]["ppath"];
				depth=(int)dv[0]["depth"];

				if(child>0)
					dv.RowFilter="parentid=" + classid + " or " +
						(ppath==""?
						"parentid=0"
						:"ppath='" + ppath + "'");
				else if(depth==0)
					dv.RowFilter="parentid=0";
				else if(depth==1)
					dv.RowFilter="parentid=0 or ppath='" + ppath + "'";
				else
					dv.RowFilter="ppath='" + ppath + 
						"' or ppath='" + ppath.Substring(0,ppath.LastIndexOf(",")) +
						"'";
			}
			if(dv.Count<1)
				return sb.ToString();
			// The first row's depth is taken as the base level, and deeper rows get a branch
			// glyph, with └ when lastNode marks the last child.
			depth=(int)dv[0]["depth"];

			for(int i=0;i<dv.Count;i++)
			{
				int n;
				n=(int)dv[i]["depth"];
				lastNode=(bool)dv[i]["lastNode"];
				cid=(int)dv[i]["classid"];
				className=(string)dv[i]["class"];
				cUrl=(string)dv[i]["cUrl"];
				articleNum=(int)dv[i]["articleNum"];

				if(n>depth)
				{
					if(lastNode)
						sb.Append("<font class=gray>└</font>");
					else
						sb.Append("<font class=gray>├</font>");
				}

				sb.Append("<img align=absmiddle src='");
				// Only the requested class gets the open-folder icon.
				if(cid==classid)
					sb.Append(folderOpen);
				else
					sb.Append(folderClose);
				sb.Append("'>");

				sb.Append("<a href='");
				if(cUrl=="")
				{
					sb.Append("list.aspx?cid=");
					sb.Append(cid);
				}
				else
					sb.Append(cUrl);

				sb.Append("'>");
				sb.Append(className);
				sb.Append("</a>");
				// The article count is shown only for classes that link to their own list page.
				if(cUrl=="")
				{
					sb.Append(" <font face=Arial style='font-size:8pt' class=gray>(");
					sb.Append(articleNum);
					sb.Append(")</font>");
				}
				sb.Append("<br>");
			}
			return sb.ToString();
		}

		public string ClassTree(int classid)
		{
			return ClassTree(classid,style.PicVclassClose,style.PicVclassOpen);
		}

		public string ClassTree()
		{
			return ClassTree(classID);
		}

		//截字符串
		public string StringLeft(string	str,int len) 
		{
			// Length is measured in bytes under code page 936, not in characters, so a character
			// that encodes to more than one byte counts more than once toward len.
			System.Text.Encoding ec=System.Text.Encoding.GetEncoding(936);
			int l=ec.GetByteCount(str);
			if(l>len)
			{
				// Three bytes are reserved for the "..." suffix: with len 10 and a 12-byte string,
				// characters are dropped until it is at most 7 bytes, then "..." makes it at most
				// 10. Strings already within len are returned unchanged.
				len-=3;
				while(l>len)
				{
					str=str.Substring(0,str.Length-1);
					l=ec.GetByteCount(str);
				}
				str+="...";
			}
			return str;
		}

		public int StringLength(string str) 
		{
			System.Text.Encoding ec=System.Text.Encoding.GetEncoding(936);
			return ec.GetByteCount(str);
		}

		#endregion


		protected string FlashImg(string url)
		{
			StringBuilder sb=new StringBuilder();
			// URLs ending in .swf (any case) are embedded as a 120x90 Flash object; anything else
			// becomes a plain image tag.
			if(url.ToLower().EndsWith(".swf"))
			{
				sb.Append("<span style='padding:5px'><OBJECT classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' codebase='http://active.macromedia.com/flash2/cabs/swflash.cab#version=4,0,0,0' WIDTH=120 height=90><PARAM NAME=movie VALUE='");
				sb.Append(url);
				sb.Append("'> <PARAM NAME=quality VALUE=high><EMBED src='");
				sb.Append(url);
				sb.Append("' loop=false menu=false quality=high WIDTH=120 height=90 TYPE='application/x-shockwave-flash' PLUGINSPAGE='http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash'></EMBED></OBJECT></span>");
			}
			else
			{
				sb.Append("<img vspace=5 border=0 src='");
				sb.Append(url);
				sb.Append("'>");
			}
			return sb.ToString();
		}

		//新闻图标
		public string ImgNew(DateTime t)
		{
			TimeSpan span;

			// The three icon tags are built once, on first use, from the style pictures and
			// language strings, so style and lang must already be loaded.
			if(imgNew1==null)
			{
				imgNew1=" <img src='" + style.PicNew1 + "' title=" + lang["alt_added_1_hours"] + ">";
				imgNew2=" <img src='" + style.PicNew2 + "' title=" + lang["alt_added_12_hours"] + ">";
				imgNew3=" <img src='" + style.PicNew3 + "' title=" + lang["alt_added_24_hours"] + ">";
			}

			// The age decides the icon: up to 1 hour gives the first, up to 12 the second, up to
			// 24 the third, and older gives none. For example, 5 hours gives the second. A future
			// time gives a negative span and so the first icon.
			span=DateTime.Now-t;
			if(span.TotalHours<=1)
				return imgNew1;
			else if(span.TotalHours<=12)
				return imgNew2;
			else if(span.TotalHours<=24) 
				return imgNew3;
			else
				return "";
		}

		//图标Lock
		public string ImgLock(bool locked)
		{
			if(imgLock==null)
			{
				imgLock="<img src='" + style.PicLock + "' align='absmiddle' title='" + lang["alt_member_only"] + "'>";
			}
			if(locked)
				return imgLock;
			else
				return "";
		}

		//装载会员
		protected Member NewMember()
		{
		
			string memberName,memberPass;
			Member mb;
			// The member name and password come from the "newsMember" cookie; a missing cookie or
			// a missing value counts as blank.
			HttpCookie cookie = Request.Cookies["newsMember"];

			if (cookie == null)
			{
				memberName ="";
				memberPass = "";
			}
			else
			{
				if(cookie["membername"]==null)
					memberName="";
				else
					memberName=cookie["membername"];
				if(cookie["memberpass"]==null)
					memberPass="";
				else
					memberPass=cookie["memberpass"];
			}
			// A blank name or password gives the default Member without touching the database.
			if(memberName=="" || memberPass=="")
				mb=new Member();
			else
			{
				// Parameters are cleared before and after because myCommand is shared with the
				// other queries, which set only CommandText.
				myCommand.Parameters.Clear();
				myCommand.CommandText="select id, name, password, email, groupid, addnum from member where name=? ";
				myCommand.Parameters.AddWithValue("@name", memberName);
				ConnOpen();
				myReader=myCommand.ExecuteReader();
				if(myReader.Read())
				{
					// The member is loaded from the reader only when the stored password string
					// equals the cookie value; otherwise the default Member is returned.
					if(myReader["password"].ToString()==memberPass)
						mb=new Member(ref myReader);
					else
						mb=new Member();
				}
				else
					mb=new Member();
				// The reader is closed before returning so that the shared connection can run the
				// next query.
				myReader.Close();
				myCommand.Parameters.Clear();
			}
			return mb;
		}
	}
}

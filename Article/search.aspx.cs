/*
 * Shows a page of article search results or of the newest articles. Page_Load reads the where,
 * type and keyword query values into fields and sets the heading label, so it must run before
 * GetList. GetList first counts the matches. It then reads the IDs for the requested page, and
 * then loads the rows whose articleID falls between the first and last of those IDs. It writes
 * each row as HTML, followed by a pager.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Talradex.Encode;
using Talradex.Time;
using Talradex.Pager;

namespace Article
{
public class Search:BasePageSearch
{
	/// <summary>
	/// Empty means no search term; a "new" listing needs none.
	/// </summary>
	private string keyword="";
	private string type="";
	/// <summary>
	/// Column to search; defaults to title when the query string gives none.
	/// </summary>
	private string where="title";

	public Label myLabel;

	public void Page_Load(Object sender, EventArgs E){
		lang=base.GetLanguage("search.aspx");
		InitPage();
		InitConst();
		InitStyle();
		if(Request.QueryString["where"]!=null)
			where=Request.QueryString["where"].ToLower();
		if(Request.QueryString["type"]!=null)
			type= Request.QueryString["type"].ToLower();
		if(Request.QueryString["keyword"]!=null)
			keyword= Encode.StrEncode(Request.QueryString["keyword"]);
		// Three headings: no keyword on a normal search, the newest-articles title, or the keyword
		// in bold followed by the results title.
		if(type!="new" && keyword==""){
			myLabel.Text=lang["no_keyword"].ToString();
		}else if(type=="new"){
			myLabel.Text=lang["title_new_news"].ToString();	
		}else{
			myLabel.Text="<b>" + keyword + "</b> " + lang["title_search_result"].ToString();
		}
	}

	public void GetList(){
		// 不是搜索新文章，也没有关键词
		if(type!="new" && keyword=="")
			return;
		// 不是合法查询
		if(type!="new" && where!="title" && where!="content" && where!="nkey" && where!="writer"){
			Response.Write(lang["wrong_parameter"].ToString());
			return;
		}


		// cid=0 for search all cid
		string sql1,sql2;
		int pageCount=0;		// total pages
		int pageEnd=0;
		int totalCount=0; // total of the result
		int pageCurrent;
		int pageOffset; // skipping record
		int pageMaxrecord; // max record in each page
		int firstArticleID=0; 
		int lastArticleID=0;

		string strParams="";
		string strWhere;


		// nkey and writer need an exact match; title and content match any substring through like
		// '%keyword%'.
		if(where=="nkey" || where=="writer"){
			strWhere= Encode.SqlEncode(where) + "='" + Encode.SqlEncode(keyword) + "' ";
		}else{
			strWhere= Encode.SqlEncode(where) + " like '%" + Encode.SqlEncode(keyword) + "%' ";
		}
		if(Request.QueryString["page"]!=null){
			pageCurrent=int.Parse( Request.QueryString["page"] );
		}else{
			pageCurrent=1;
		}

		// get TotalCount
		//get sql string
		if(type=="new"){
			sql1="select top 1 articlenum from const ";
			myCommand.CommandText=sql1;	
			ConnOpen();

			myReader=myCommand.ExecuteReader();
			if(myReader.Read()){
				totalCount=myReader.GetInt32(0);
				myReader.Close();
			}else{
				myReader.Close();
				return;
			}
			if(totalCount>100)
				totalCount=100;
		}else{
			if(classID>0){
				sql1="select count(*) from article where classID=" + classID + " and " + strWhere;
			}else{
				sql1="select count(*) from article where " + strWhere;
			}
			myCommand.CommandText=sql1;	
			ConnOpen();
		
			myReader=myCommand.ExecuteReader();
			if(myReader.Read()){
				totalCount=myReader.GetInt32(0);
			}else{
				myReader.Close();
				return;
			}

			// No matches ends the method silently, before any list or pager is written.
			if(totalCount<1){
				myReader.Close();
				return;
			}
			myReader.Close();
		}
		
		// select sql
		if(type=="new"){
			sql1="select top 100 articleID from article order by articleid desc";
			sql2="select  articleID,title,hits,dateAndTime, article.classID, class, permitGroups, aurl from Aclass right join article on Aclass.classID=article.classID where articleid<=";

			strParams="&type=new";
		}else if(classID>0){
			sql1="select articleID from article  where ClassID=" + classID + " and " + strWhere + " order by articleid desc";
			sql2="select articleID,title,hits,dateAndTime, article.classID, class, permitGroups, aurl from Aclass inner join article on Aclass.classID=article.classID where article.Classid=" + classID + " and " + strWhere + "  and articleid<=";
			// strParams carries the search into the pager's links so other pages repeat the same
			// query.
			strParams="&cid=" + classID + "&Keyword=" + keyword + "&where=" + where;
		}else{
			sql1="select articleID from article where  " + strWhere + " order by articleid desc";
			sql2="select articleID,title,hits,dateAndTime, article.classID, class, permitGroups, aurl from Aclass inner join article on Aclass.classID=article.classID where " + strWhere + "  and articleID<=";
			strParams="&Keyword=" + keyword + "&where=" + where;
		}
		// sql1 is temp sql for get current maxid
		
		pageCount= Convert.ToInt32(Math.Ceiling( Convert.ToDouble(totalCount) / myConst.PageSize ));
		DataSet myDataSet=new DataSet();
		myCommand.CommandText=sql1;	
		// get maxid
		pageOffset=(pageCurrent-1) * myConst.PageSize;
		pageMaxrecord=myConst.PageSize;
		ConnOpen();
		myAdapter.Fill(myDataSet,pageOffset, pageMaxrecord, "maxid");

		// get first and last artileID in current page
		if(myDataSet.Tables["maxid"].Rows.Count>0){
			firstArticleID=(int)myDataSet.Tables["maxid"].Rows[0][0];
			lastArticleID=(int)myDataSet.Tables["maxid"].Rows[myDataSet.Tables["maxid"].Rows.Count-1][0];
		}else{
			// With no IDs in range, for example on a page past the end, both bounds become 0.
			firstArticleID=0;
			lastArticleID=0;
		}

		// get page data
		myCommand.CommandText=sql2 + firstArticleID + " and " + "articleid >=" + lastArticleID + " order by articleid desc"; 
		ConnOpen(); 
		myReader=myCommand.ExecuteReader();
		while(myReader.Read()){
			string title=myReader["title"].ToString();
			int ID= (int)myReader["articleid"];
			int classid=(int)myReader["classid"];
			string permit=myReader["permitgroups"].ToString();
			DateTime dateAndTime= (DateTime)myReader["dateandtime"];
			string classname=myReader["class"].ToString();
			int hits=(int)myReader["hits"];
			string aurl=myReader["aurl"].ToString();
			// An empty aurl falls back to the article's own show.aspx link with its id and cid.
			if(aurl==""){
				aurl ="show.aspx?id=" + ID + "&cid=" + classid;
			}
			Response.Write("&nbsp;<img align=absmiddle src='" + style.PicBullet + "'>");
			Response.Write("[<a href=list.aspx?cid=" + classid + ">" + classname + "</a>] ");
			// A non-empty permitGroups marks the article as members-only with a lock icon.
			if(permit!=""){
				Response.Write("<img align=absmiddle src='" + style.PicLock + "' title=" + lang["alt_member_only"].ToString()+ ">");
			}
			Response.Write("<a href='" + aurl + "' " );
			if(myConst.OpenNews)
				Response.Write(" target='_blank' >" );
			else
				Response.Write(">" );
			Response.Write(title);
			Response.Write("</a> <font class=gray>(");
			// Dates before today print plainly; items from today are wrapped in the time style.
			if(dateAndTime < DateTime.Today.Date)
				Response.Write(Time.FormatTime(dateAndTime));
			else
				Response.Write("<font class=time>" + Time.FormatTime(dateAndTime) + "</font>");
			Response.Write(",<font class=hit>" + hits + "</font>)</font><br>");
			// Counts the rows written so that an empty page can show the no-match message.
			pageEnd++;
		}
		if(pageEnd==0)
			Response.Write(lang["no_news_match"].ToString());
		myReader.Close();
		
		// The pager works from totalCount and PageSize itself; its labels come from the language
		// table.
		Pager mypager=new Pager(pageCurrent, totalCount, myConst.PageSize, strParams);
		mypager.First=lang["pager_first"].ToString();
		mypager.Last=lang["pager_last"].ToString();
		mypager.Prev=lang["pager_prev"].ToString();
		mypager.Next=lang["pager_next"].ToString();
		mypager.Pages=lang["pager_pages"].ToString();
		Response.Write("<table width=90% align=center height=40><tr><td align=center>" + mypager.Text + "</td></tr></table>");

	}
}
}

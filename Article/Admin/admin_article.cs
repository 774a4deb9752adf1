/*
 * Lists articles in a paged admin grid and deletes them, for administrators only. The list can be
 * filtered by a class together with its descendant classes, or searched by title, content or id.
 * Page_Load reads the cid query value into classID before BindGrid uses it, and binds the grid
 * only on the first request. MyDataGrid_Delete calls BindGrid again after a delete succeeds.
 * BindGrid gets a row count, then loads only the current page's IDs to find min and max bounds,
 * then loads the full rows within those bounds. All database work goes through the inherited
 * myCommand, myAdapter and myReader.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;
using Talradex;
using Talradex.Encode;
using Talradex.Pager;

namespace Article.Admin
{
	public class ArticleList:BasePage
	{
		public Label myLabel;
		public HtmlForm myForm;
		public DataGrid MyDataGrid;
		public Label PageList;
		
		/// <summary>
		/// 0 means no class filter. It is set on every admin request, postbacks included, because
		/// the delete handler's BindGrid call reads it.
		/// </summary>
		private int classID;
		
		public void Page_Load(object sender, EventArgs E)
		{
			lang=GetLanguage("admin_article.aspx");
			myLabel.Visible=false;
			// For non-admins the page is hidden and nothing else runs, so the grid is never bound.
			if(user.IsAdmin==false)
				this.Page.Visible=false;
			else
			{
				if(Request.QueryString["cid"]==null)
					classID=0;
				else
					classID=int.Parse(Request.QueryString["cid"]);
				// On postbacks the grid keeps its view state, and the delete handler rebinds it
				// itself.
				if(!Page.IsPostBack)
				{
					// Column order is title, class, then the delete column; the cast fails if
					// column 2 is not a ButtonColumn.
					MyDataGrid.Columns[0].HeaderText=lang["header_news_title"].ToString();
					MyDataGrid.Columns[1].HeaderText=lang["header_class"].ToString();
					((ButtonColumn)MyDataGrid.Columns[2]).Text=lang["delete_text"].ToString();
					BindGrid();
				}
			}
		}
		
		
		public void MyDataGrid_Delete(object sender,DataGridCommandEventArgs e)
		{
			int ArticleID;
			int UserID=0;
			ArticleID=(int)MyDataGrid.DataKeys[e.Item.ItemIndex];
			string strCmdText="Delete from article where articleid="+ArticleID;
			DataSet ds=new DataSet();
			try
			{
				// The article's class, image flag, topic, author, class path and nclass are read
				// before deleting so the matching counters can be decremented.
				myCommand.CommandText="select article.classid,imgNews,topicid,userid,ppath,nclassid from article left join Aclass on Aclass.classid=article.classid where articleid="+ArticleID;
				myReader=myCommand.ExecuteReader();
				if(myReader.Read())
				{
					int ClassID;
					bool ImgNews;
					int TopicID,NClassID;
					string ppath,strClassID;
					ClassID=(int)myReader["classID"];
					ImgNews=(bool)myReader["imgNews"];
					TopicID=(int)myReader["topicID"];
					NClassID=(int)myReader["nclassid"];
					ppath=myReader["ppath"].ToString();
					if(!Convert.IsDBNull(myReader["userid"]))
						UserID=(int)myReader["userid"];
					// strClassID lists the class and all its ancestors, so each of them loses one
					// from its count: ppath "1,4" with class 9 gives "1,4,9".
					if(ppath=="")
						strClassID=ClassID.ToString();
					else
						strClassID=ppath+","+ClassID;
					// The reader is closed before myCommand runs any further statement.
					myReader.Close();
					// Both the chgnews right and the article's class among the user's classes are
					// required; otherwise it returns before any row changes.
					if(user.HavePopedom(user.Popedom,"chgnews")==false || user.HavePopedom(user.Classids,ClassID.ToString())==false)
					{
						myLabel.Visible=true;
						myLabel.Text="<font color=red>"+lang["no_right_delete"]+"</font>";
						return;
					}
					// Image news is counted in imgnewsNum rather than articleNum in Aclass, while
					// const loses one from articleNum in both branches.
					if(ImgNews==true)
					{
						myCommand.CommandText="update Aclass set imgnewsNum=imgnewsNum-1, lastupdate='"+DateTime.Now+"' where classid in ("+strClassID+")";
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="update const set articleNum=articleNum-1, imgnewsNum=imgnewsNum-1";
						myCommand.ExecuteNonQuery();
					}
					else
					{
						myCommand.CommandText="update Aclass set articleNum=articleNum-1, lastupdate='"+DateTime.Now+"' where classid in ("+strClassID+")";
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="update const set articleNum=articleNum-1";
						myCommand.ExecuteNonQuery();
					}
					ClearCache("article");

					myCommand.CommandText="update Atopic set newsNum=newsNum-1 where topicID="+TopicID;
					myCommand.ExecuteNonQuery();
					myCommand.CommandText="update Anclass set narticleNum=narticleNum-1 where nclassid="+NClassID;
					myCommand.ExecuteNonQuery();
				}
				else myReader.Close();
				
				myCommand.CommandText=strCmdText;
				myCommand.ExecuteNonQuery();
				myCommand.CommandText="delete from remark where articleid="+ArticleID;
				myCommand.ExecuteNonQuery();
				myCommand.CommandText="update admin set addnum=addnum-1 where id="+UserID;
				myCommand.ExecuteNonQuery();
				// Upload paths are read into a DataSet first so the files can be removed from disk
				// before their rows are deleted; empty paths are skipped.
				myCommand.CommandText="select path from upload where articleid="+ArticleID;
				myAdapter.Fill(ds,"upload");
				foreach(DataRow dr in ds.Tables["upload"].Rows)
				{
					string FilePath=dr["path"].ToString();
					if(FilePath!="")
						System.IO.File.Delete(Server.MapPath(FilePath));					
				}
				myCommand.CommandText="delete from upload where articleid="+ArticleID;
				myCommand.ExecuteNonQuery();

				myLabel.Text=lang["delete_success"].ToString();
				myLabel.Visible=true;
				// If the deleted row was the only one shown and the index is above 1, the grid
				// steps back one page.
				if(MyDataGrid.Items.Count==1 && MyDataGrid.CurrentPageIndex>1)
					MyDataGrid.CurrentPageIndex=MyDataGrid.CurrentPageIndex-1;
					
			}
			catch(Exception ex)
			{
				// Any exception hides the form and shows its message, and the return skips
				// rebinding.
				myForm.Visible=false;
				myLabel.Text=lang["have_error"]+"<br>"+ex.Message;
				myLabel.Visible=true;
				return;
				
			}
			BindGrid();
		}
		
		public void MyDataGrid_ItemDataBound(object sender,DataGridItemEventArgs e)
		{
			// Hover class swapping applies to data rows only, not to header or footer rows.
			if(e.Item.ItemType==ListItemType.Item || e.Item.ItemType==ListItemType.AlternatingItem)
			{
				e.Item.Attributes["onmouseover"]="this.className='tdbg-dark';";
				e.Item.Attributes["onmouseout"]="this.className='tdbg';";
			}
		}
		

		
		/*------------------------------- 函数 -----------------------------------*/
		
		private void BindGrid()
		{
			int i;		//当前页序号
			int PageCount;					//总页数
			int RecordCount=0;				//总记录数
			int minid,maxid;		//当前所显示的最大、最小ID			
			// This starts as the selected class; its descendants are appended below.
			string strClassID=classID.ToString();
	
			int StartNum,StartID,PageSize;	//用作SQL语句:读取从StartNum行起的StartID条记录			
			string keyword="";				//搜索关键字
			string where="";				//搜索范围

			if(Request.QueryString["keyword"]!=null)
				keyword=Encode.StrEncode(Request.QueryString["keyword"]);
			else
				keyword="";
			if(Request.QueryString["where"]!=null)
			{
				where=Request.QueryString["where"];
				// Any other column name becomes empty, which falls back to the unfiltered listing.
				if(where!="title" && where!="content" && where!="id")
					where="";
			}
			else
				where="";
			int keyid;
			// keyid stays 0 when the keyword is not numeric.
			int.TryParse(keyword,out keyid);
				
			DataSet ds=new DataSet();
			Pager page;
			if(classID>0)
			{
				// This matches classes whose pPath equals the class or contains it as a whole
				// entry: for classID 4 it matches "4", "4,7" and "1,4,7".
				myCommand.CommandText="select classid from Aclass where pPath='"+classID+"' or pPath like '"+classID+",%' or pPath like '%,"+classID+",%' ";
				myAdapter.Fill(ds,"class");
				foreach(DataRow dr in ds.Tables["class"].Rows)
					strClassID=strClassID+","+dr["classid"];
				ds.Tables.Remove("class");
			}
			
			//记录个数-------------
			if(keyword!="" && where !="")
			{
				// A search counts matching rows. Otherwise the count comes from stored counters:
				// the selected class's articleNum plus imgnewsNum, or articleNum in const.
				if(where=="id")
					myAdapter.SelectCommand.CommandText="select count(*)  from article where articleid="+keyid;
				else
					myAdapter.SelectCommand.CommandText="select count(*)  from article where ["+where+"] like '%"+Encode.SqlEncode(keyword)+"%'";
				myLabel.Text=lang["search_result"]+":<b>"+keyword;
				myLabel.Visible=true;
			}
			else
			if(classID>0)
				myAdapter.SelectCommand.CommandText="select articleNum+imgnewsNum from Aclass where classid="+classID;
			else
				myAdapter.SelectCommand.CommandText="select top 1 articleNum from const";
			myAdapter.Fill(ds,"num");
			// A null count is treated as 0.
			if(Convert.IsDBNull(ds.Tables["num"].Rows[0][0]))
				RecordCount=0;
			else
				RecordCount=(int)ds.Tables["num"].Rows[0][0];
			// Total pages are rounded up: 45 records at 20 per page gives 3. With 0 records
			// PageCount is 0, so any page number resets to 1.
			PageCount=Convert.ToInt32(Math.Ceiling(Convert.ToDouble(RecordCount)/myConst.PageSize));

			//页码----------------
			if(Request.QueryString["page"]!=null)
				i=int.Parse(Request.QueryString["page"]);
			else
				i=1;
			
			//当前页序号超过最大值则改为第一页
			if(i>PageCount)
				i=1;
				
			//获取最大ID minID、maxID-------
			if(keyword!="" && where !="")
			{
				page=new Pager(i,RecordCount,myConst.PageSize,"&keyword="+keyword+"&where="+where);
				page.First=lang["pager_first"].ToString();
				page.Last=lang["pager_last"].ToString();
				page.Prev=lang["pager_prev"].ToString();
				page.Next=lang["pager_next"].ToString();
				page.Pages=lang["pager_pages"].ToString();
				
				if(where=="id")
					myAdapter.SelectCommand.CommandText="select articleid from article where articleid="+keyid;
				else
					myAdapter.SelectCommand.CommandText="select articleid from article where ["+where+"] like '%"+Encode.SqlEncode(keyword)+"%' ";
				
				// The search ID query has no order, and pages are taken from its end, so page 1
				// holds the last rows. Example: 45 results, 20 per page, page 3 gives StartNum
				// -15, so StartID becomes 5 and StartNum 0, and the first 5 rows are taken.
				StartNum=RecordCount-i*myConst.PageSize;//当前页的第一行为在全记录中的行序号=总记录数-当前页序号*每页行数
				if(StartNum<0)
				{
					StartID=myConst.PageSize+StartNum;
					StartNum=0;
				}
				else
					StartID=myConst.PageSize;
				myAdapter.Fill(ds,StartNum,StartID,"maxid");	//只取得当前页的ID	

				if(ds.Tables["maxid"].Rows.Count>0)
				{
					// Here the first row is read as the minimum and the last as the maximum, which
					// treats the rows as ascending by articleid.
					minid=(int)ds.Tables["maxid"].Rows[0][0];
					maxid=(int)ds.Tables["maxid"].Rows[ds.Tables["maxid"].Rows.Count-1][0];
				}
				else
				{
					minid=0;
					maxid=0;
				}
				
				// An id search loads its single article directly, without the min and max bounds.
				if(where=="id")
					myAdapter.SelectCommand.CommandText="select articleID,title,class,Headline,article.ImgNews,article.classid,remarkNum,userid,permitGroups from Aclass right join article on Aclass.classid=article.classid where articleid="+keyid;
				else
					myAdapter.SelectCommand.CommandText="select articleID,title,class,Headline,article.ImgNews,article.classid,remarkNum,userid,permitGroups from Aclass right join article on Aclass.classid=article.classid where ["+where+"] like '%"+Encode.SqlEncode(keyword)+"%'  and articleid<="+maxid+" and articleid>="+minid+" order by articleid desc";
			}
			else
			{
				// The pager's extra query string keeps cid so that page links stay within the
				// class.
				page=new Pager(i,RecordCount,myConst.PageSize,"&cid="+classID);			//显示页码次序Index
				
				StartNum=RecordCount-i*myConst.PageSize;//当前页的第一行为在全记录中的行序号=总记录数-当前页序号*每页行数
				if(StartNum<0)
					StartNum=0;
				myAdapter.SelectCommand.CommandText="select articleid from article where articleid>"+StartNum+(classID>0?" and classid in ("+strClassID+")":"")+" order by articleid desc";
				
				StartID=myConst.PageSize;
				// The descending ID list is sliced by offset: page 2 at 20 per page skips 20 rows
				// and takes 20, so the first row taken is maxid and the last is minid.
				StartNum=(i-1)*myConst.PageSize;
				myAdapter.Fill(ds,StartNum,StartID,"maxid");	//只取得当前页的ID
				if(ds.Tables["maxid"].Rows.Count>0)
				{
					maxid=(int)ds.Tables["maxid"].Rows[0][0];
					minid=(int)ds.Tables["maxid"].Rows[ds.Tables["maxid"].Rows.Count-1][0];
				}
				else
				{
					minid=0;
					maxid=0;
				}
				
				// The class filter is applied again because articles from other classes can fall
				// between minid and maxid.
				myAdapter.SelectCommand.CommandText="select articleID,title,class,Headline,article.ImgNews,article.classid,remarkNum,userid,permitGroups from Aclass right join article on Aclass.classid=article.classid where articleid<="+maxid+" and articleid >="+minid+(classID>0?" and article.classID in ("+strClassID+")":"")+" order by articleid desc";
			}
			
			// The labels are set here for both branches before the page links are rendered.
			page.First=lang["pager_first"].ToString();
			page.Last=lang["pager_last"].ToString();
			page.Prev=lang["pager_prev"].ToString();
			page.Next=lang["pager_next"].ToString();
			page.Pages=lang["pager_pages"].ToString();
			PageList.Text=page.Text;
						
			// Clear empties the num and maxid rows, and the article table is then filled from the
			// bound query.
			ds.Clear();
			myAdapter.Fill(ds,"article");
			MyDataGrid.DataSource=ds.Tables["article"].DefaultView;
			MyDataGrid.DataBind();
		}
		
		//超链接
		public string TitleUrl(string title,int id,bool imgnews,bool headline,int classid,int userid,string permitGroups)
		{
			// The edit link goes to the author, or to a user holding chgnews and the article's
			// class, which is the same right the delete handler checks. Icons are then appended
			// for image news, headline and a non-empty permitGroups.
			if(user.ID==userid || (user.HavePopedom(user.Popedom,"chgnews") && user.HavePopedom(user.Classids,classid.ToString()))==true)
				title="<img src=pic/canedit.gif align=absmiddle > <a href=admin_articleEdit.aspx?id="+id+">"+title+"</a>";
			else
				title="<img src=pic/cantedit.gif align=absmiddle> "+title;
			if(imgnews==true)
				title=title+" <img src="+style.PicImg+" align=absmiddle border=0 alt="+lang["alt_img_news"]+">";
			if(headline==true)
				title=title+" <img src="+style.PicHeadline+" align=absmiddle border=0 alt="+lang["alt_headline"]+">";
			if(permitGroups!="")
				title=title+" <img src="+style.PicLock+" align=absmiddle alt="+lang["alt_member_only"]+">";
			return title;
		}		
	}
}

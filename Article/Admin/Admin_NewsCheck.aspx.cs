/*
 * Lists pending articles from article_nc and lets an admin either publish them into article or
 * delete them. Page_Load hides the page from non-admins and otherwise calls BindGrid, which shows
 * one page of pending rows. The grid's delete and command events check the user's chknews right
 * and class or subclass rights, change the data, then rebind the grid. Publishing copies the row
 * through a DataAdapter update, and OnRowUpdated stores the inserted id in newID for the rest of
 * News_Pass. Every query reuses the inherited command, adapter and connection, so each step sets
 * CommandText just before it runs.
 */
namespace Article.Admin{
	using System;
	using System.IO;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	using Talradex;
	using Talradex.Users;
	using Talradex.Encode;
	using Talradex.Pager;

	public class Check : Article.Admin.BasePage{
		/// <summary>
		/// Status line: Page_Load hides it on every request, and a handler shows it only after
		/// setting its text.
		/// </summary>
		public Label myLabel ;
		public HtmlForm myForm;
		public DataGrid MyDataGrid;
		public Label PageList;


		public void Page_Load(Object sender, EventArgs E)
		{
			myLabel.Visible=false;
			// Non-admins get a page that renders nothing, and the grid is never bound.
			if (!user.IsAdmin) Page.Visible = false;
			else BindGrid();
		}
		public void MyDataGrid_Delete(Object sender, DataGridCommandEventArgs e)
		{
			int newsID= (int) MyDataGrid.DataKeys[e.Item.ItemIndex];
			// The delete text is built here but replaced by the lookup below, and is only restored
			// after the rights check passes.
			string mySql="Delete from article_nc where articleid="+newsID;

			myCommand.CommandText=mySql;
			DataSet ds=new DataSet();

			myAdapter.SelectCommand=myCommand;
			myCommand.CommandText="select classid, nclassid from article_nc where articleid="+newsID;
			myReader=myCommand.ExecuteReader();

			if (myReader.Read())
			{
				// Denied when chknews is missing, or when neither the article's class id nor its
				// subclass id is in the user's lists. With chknews and class 3 in Classids, an
				// article in class 3 is allowed whatever its subclass.
				if (!user.HavePopedom(user.Popedom,"chknews") || (!user.HavePopedom(user.Classids,myReader.GetInt32(0).ToString()) && !user.HavePopedom(user.Nclassids,myReader.GetInt32(1).ToString()) ) )
				{
					myReader.Close();
					myConnection.Close();
					myLabel.Text="<br><font color=red>您无权删除新闻！</font>";
					myLabel.Visible=true;
					return;
				}
				myReader.Close();
				myCommand.CommandText=mySql;
				myCommand.ExecuteNonQuery();
				// BindGrid reads hiddenNum as the pending total for paging, so it drops by one
				// with the removed row.
				myCommand.CommandText="update const set hiddenNum=hiddenNum-1";
				myCommand.ExecuteNonQuery();
				myCommand.CommandText="select path from upload where articleid_nc="+newsID;
				// The adapter runs the upload select set just above because it shares this command
				// object.
				myAdapter.Fill(ds,"upload");
				foreach(DataRow dr in ds.Tables["upload"].Rows)
				{
					string path=dr["path"].ToString();
					// Empty paths are skipped. Each other path is mapped to disk and deleted
					// before its upload rows are removed.
					if (path!=""){
						//file delete
						File.Delete(Server.MapPath(path));
					}
				}
				myCommand.CommandText="delete from upload where articleid_nc="+newsID;
				myCommand.ExecuteNonQuery();
				myLabel.Text="<br>删除成功！";
			}
			else {
				myReader.Close();
				myLabel.Text="<br>您要删除的新闻不存在！";
			}
			myLabel.Visible=true;
			BindGrid();
		}
		public void MyDataGrid_Command(Object sender, DataGridCommandEventArgs e)
		{
			int newsID= (int) MyDataGrid.DataKeys[e.Item.ItemIndex];
			// Only the "Pass" command changes data, and any other command just rebinds.
			if (((LinkButton)e.CommandSource).CommandName=="Pass")
				News_Pass(newsID);
			BindGrid();
		}
		/// <summary>
		/// Reads the key fields, checks rights, inserts a copy into article, points uploads at the
		/// new id, removes the pending row, and raises the site, class, subclass, topic and author
		/// counters.
		/// </summary>
		private void News_Pass(int newsID)
		{
			int newsnclassID,newstopicid,userid,memberid, classid;
			bool isimgnews;
			myCommand.Connection=myConnection;
			myAdapter.SelectCommand=myCommand;
			myCB.DataAdapter =myAdapter;
			DataSet myDS=new DataSet();
			myCommand.CommandText="select classid,nclassID,imgNews,topicid,userid,memberid from article_nc where articleid="+newsID;
			myReader=myCommand.ExecuteReader();
			if (myReader.Read())
			{
				classid=myReader.GetInt32(0);
				newsnclassID=myReader.GetInt32(1);
				isimgnews=myReader.GetBoolean(2);
				newstopicid=myReader.GetInt32(3);
				// A null author or member becomes 0, so the author credit step at the end skips
				// it.
				if (Convert.IsDBNull(myReader["userid"])) userid=0;
				else userid=(int) myReader["userid"];
				if (Convert.IsDBNull(myReader["memberid"])) memberid=0;
				else memberid=(int) myReader["memberid"];
				// The reader is closed before the rights check and the fills, because they reuse
				// the same command and connection.
				myReader.Close();
				if (!user.HavePopedom(user.Popedom,"chknews") || (!user.HavePopedom(user.Classids,classid.ToString()) && !user.HavePopedom(user.Nclassids,newsnclassID.ToString()) ) )
				{
					myReader.Close();
					myConnection.Close();
					myLabel.Text="<br><font color=red>您无权审核该新闻！</font>";
					myLabel.Visible=true;
					return;
				}
				myCommand.CommandText="select content,title,nclassid, classid, nkey, writer, writefrom, ishtml, headline, imgnews, titleimg, topicid, userid, summary, highlight, permitgroups, memberid from article_nc where articleid="+newsID;
				myAdapter.Fill(myDS,"article_nc");
				// This select supplies the article schema for NewRow. Only the row added below is
				// in the Added state, so Update sends one insert.
				myCommand.CommandText="select content,title,nclassid, classid, nkey, writer, writefrom, ishtml, headline, imgnews, titleimg, topicid, userid, summary, highlight, permitgroups, memberid, checkuserid from article where articleid=0";
				myAdapter.Fill(myDS,"article");
				// Makes the command builder regenerate its statements from the article select now
				// on the adapter, not the earlier one.
				myCB.RefreshSchema();
				if (myDS.Tables["article_nc"].Rows.Count==1) 
				{
					DataRow newrow= myDS.Tables["article"].NewRow();
					DataRow containerDR= myDS.Tables["article_nc"].Rows[0];
					newrow["content"]=containerDR["content"];
					newrow["title"]=containerDR["title"];
					newrow["nclassid"]=containerDR["nclassid"];
					newrow["classid"]=containerDR["classid"];
					newrow["nkey"]=containerDR["nkey"];
					newrow["writer"]=containerDR["writer"];
					newrow["writefrom"]= containerDR["writefrom"];
					newrow["ishtml"]=containerDR["ishtml"];
					newrow["headline"]=containerDR["headline"];
					newrow["imgnews"]=containerDR["imgnews"];
					newrow["titleimg"]=containerDR["titleimg"];
					newrow["topicid"]=containerDR["topicid"];
					newrow["userid"]=containerDR["userid"];
					newrow["summary"]=containerDR["summary"];
					newrow["highlight"]=containerDR["highlight"];
					newrow["permitgroups"]=containerDR["permitgroups"];
					newrow["memberid"]=containerDR["memberid"];
					// Records who approved the article. article_nc has no such column.
					newrow["checkuserid"]=user.ID;
					myDS.Tables["article"].Rows.Add(newrow);
					// The handler is attached before Update so newID holds the identity once the
					// insert runs.
					myAdapter.RowUpdated+=new OleDbRowUpdatedEventHandler(OnRowUpdated);
					myAdapter.Update(myDS,"article");
				}
				else 
				{
					myLabel.Text="<br><font color=red>该新闻不存在！</font>";
					myLabel.Visible=true;
					return;
				}
				// newID stays 0 if no insert was reported, and then the uploads are left where
				// they are.
				int newarticleid=newID;
				if (newarticleid>0){
					// Moves attachments from the pending id to the published id and clears
					// articleid_nc.
					myCommand.CommandText="update upload set articleid_nc=0,articleid="+newarticleid+" where articleid_nc="+newsID;
					myCommand.ExecuteNonQuery();
				}
				myDS.Clear();
				myCommand.CommandText="delete from article_nc where articleid="+newsID;
				myCommand.ExecuteNonQuery();
				// Published total up one, pending total down one, whatever the article type.
				myCommand.CommandText="update const set articleNum=articleNum+1, hiddenNum=hiddenNum-1";
				myCommand.ExecuteNonQuery();
				// Image articles are counted in imgNewsNum, both site-wide and in the class. Other
				// articles raise the class's articleNum.
				if (isimgnews)
				{
					myCommand.CommandText="update const set imgNewsNum=imgNewsNum+1";
					myCommand.ExecuteNonQuery();
					myCommand.CommandText="update Aclass set imgNewsNum=imgNewsNum+1, lastupdate='"+DateTime.Now+"' where classid="+classid;
					myCommand.ExecuteNonQuery();
				}
				else 
				{
					myCommand.CommandText="update Aclass set articleNum=articleNum+1, lastupdate='"+DateTime.Now+"' where classID="+classid;
					myCommand.ExecuteNonQuery();
				}
				if (newsnclassID!=0)
				{
					myCommand.CommandText="update Anclass set narticlenum=narticlenum+1, lastupdate='"+DateTime.Now+"' where nclassid="+newsnclassID;
					myCommand.ExecuteNonQuery();
				}
				if (newstopicid!=0)
				{
					myCommand.CommandText="update Atopic set newsnum=newsnum+1 where topicid="+newstopicid;
					myCommand.ExecuteNonQuery();
				}
				// An admin author gets the credit first. A member is credited only when userid is
				// 0 or less.
				if (userid>0)
				{
					myCommand.CommandText="update Admin set addnum=addnum+1 where id="+userid;
					myCommand.ExecuteNonQuery();
				}
				else if (memberid>0)
				{
					myCommand.CommandText="update member set addnum=addnum+1 where id="+memberid;
					myCommand.ExecuteNonQuery();
				}

				myLabel.Text="新闻审核成功！";
				ClearCache("article");
			}
			else 
			{
				myReader.Close();
				myLabel.Text="您要审核的新闻不存在！";
			}
			myLabel.Visible=true;
		}

		/// <summary>
		/// Written by OnRowUpdated and read in News_Pass right after Update.
		/// </summary>
		public int newID=0;
		/// <summary>
		/// Pages in three steps: count the rows, fetch the ids of the requested page slice, then
		/// select full rows between the lowest and highest of those ids.
		/// </summary>
		private void BindGrid()
		{
			int curPage,maxpage,maxid,minid,offset,pagerows;
			string keyword="";
			string where="";

			if (Request.QueryString["keyword"]!=null)
				keyword=Encode.StrEncode(Request.QueryString["keyword"]);
			else keyword="";

			// A missing where parameter also clears the keyword, so search needs both values.
			// where accepts only title or content.
			if (Request.QueryString["where"]!=null)
			{
				where=Request.QueryString["where"];
				if (where!="title" && where!="content") where="";
			}
			else  keyword="";

			// Search counts the matching rows. Otherwise the count is the stored hiddenNum.
			if (keyword!="" && where !="")
			{  
				myAdapter.SelectCommand.CommandText="select count(*)  from article_nc where "+where+" like '%"+Encode.SqlEncode(keyword)+"%'";
				myLabel.Text="搜索 <b>"+keyword+"</b> 的结果";
				myLabel.Visible=true;
			}
			else
				myCommand.CommandText="select top 1 hiddenNum from const";

			DataSet ds=new DataSet();
			myAdapter.Fill(ds);

			int totalcount=(int) ds.Tables[0].Rows[0][0];

			// For example, 45 rows with PageSize 20 gives Ceiling(2.25) = 3 pages.
			maxpage = System.Convert.ToInt32(Math.Ceiling((System.Convert.ToDouble(totalcount))/myConst.PageSize));

			if (Request.QueryString["page"] != null)
				curPage = int.Parse(Request.QueryString["page"]);
			else curPage = 1;

			// Any page past the last one falls back to 1. With no rows maxpage is 0, so the page
			// is 1.
			if (curPage >  maxpage) curPage = 1;

			if (keyword!="" && where !="")
			{
				Pager myPager=new Pager(curPage,(int)ds.Tables[0].Rows[0][0],myConst.PageSize,"&keyword="+ keyword + "&where="+ where);

				myAdapter.SelectCommand.CommandText="select articleID from article_nc where "+where+" like '%"+Encode.SqlEncode(keyword)+"%' ";

				// Search counts from the end. With 45 rows and size 20, page 1 gives offset 25 and
				// 20 rows. Page 3 gives offset -15, which becomes 5 rows from offset 0.
				offset=totalcount-curPage*myConst.PageSize;
				if (offset<0){
					pagerows=myConst.PageSize+offset;
					offset=0;
				}
				else pagerows=myConst.PageSize;
				
				myAdapter.Fill(ds,offset,pagerows,"maxid");
				if (ds.Tables["maxid"].Rows.Count>0) 
				{
					// In search, the first fetched id is the lower bound and the last is the upper
					// bound.
					minid=(int) ds.Tables["maxid"].Rows[0][0];
					maxid=(int) ds.Tables["maxid"].Rows[ds.Tables["maxid"].Rows.Count-1][0];
				}
				else 
				{
					maxid=0;
					minid=0;
				}

				// The right join keeps articles that have no class row, and the left join keeps
				// articles without a subclass.
				myAdapter.SelectCommand.CommandText="select articleID,title,class,nclass,Headline,article.ImgNews,article.classid,article.nclassid,userid,permitGroups from Aclass right join (article_nc as article left join Anclass on Anclass.nclassid=article.nclassid) on Aclass.classid=article.classid where "+Encode.SqlEncode(where)+" like '%"+Encode.SqlEncode(keyword)+"%'  and articleid<="+maxid+" and articleid>="+minid+" order by articleid desc";

				PageList.Text=myPager.Text;
			}
			else
			{
				Pager myPager=new Pager(curPage,(int) ds.Tables[0].Rows[0][0],myConst.PageSize,"");
				myAdapter.SelectCommand.CommandText="select articleid from article_nc order by articleid desc";
				// Ids come in descending order. Page 2 at size 20 skips 20 ids, so the first row
				// is the highest id.
				offset=(curPage-1)*myConst.PageSize;
				pagerows=myConst.PageSize;

				myAdapter.Fill(ds,offset,pagerows,"maxid");
				if (ds.Tables["maxid"].Rows.Count>0) 
				{
					maxid=(int) ds.Tables["maxid"].Rows[0][0];
					minid=(int) ds.Tables["maxid"].Rows[ds.Tables["maxid"].Rows.Count-1][0];
				}
				else 
				{
					maxid=0;
					minid=0;
				}

				myAdapter.SelectCommand.CommandText="select articleID,title,class,nclass,Headline,article.ImgNews,article.classid,article.nclassid,userid,permitGroups from Aclass right join (article_nc as article left join Anclass on Anclass.nclassid=article.nclassid) on Aclass.classid=article.classid where articleid<="+maxid+" and articleid>="+minid+" order by articleid desc";

				PageList.Text=myPager.Text;
			}

			// Empties the count and id tables before the page rows fill "article".
			ds.Clear();
			myAdapter.Fill(ds,"article");

			MyDataGrid.DataSource=ds.Tables["article"].DefaultView;
			MyDataGrid.DataBind();
		}
		/// <summary>
		/// Builds the grid's title HTML. The edit link appears for the author alone, or for anyone
		/// with chknews plus the class or subclass right. Image, headline and lock icons are then
		/// appended.
		/// </summary>
		public string TitleUrl(string title, int id, bool imgnews, bool headline, int classid, int nclassid,int userid,string permitGroups)
		{
			if (user.ID==userid || (user.HavePopedom(user.Popedom,"chknews") && (user.HavePopedom(user.Classids,classid.ToString()) || user.HavePopedom(user.Nclassids,nclassid.ToString()))) )
				title="<img src=pic/canedit.gif align=absmiddle > <a href=admin_articleEdit.aspx?ncid="+id+">"+title+"</a>";
			else title="<img src=pic/cantedit.gif align=absmiddle> "+title;
			if (imgnews) title=title+" <img src='"+style.PicImg+"' align=absmiddle border=0 alt=图片新闻>";
			if (headline) title=title+" <img src='"+style.PicHeadline+"' align=absmiddle border=0 alt=头条新闻>";
			// An empty permitGroups means the article is not limited to members, so no lock icon
			// is shown.
			if (permitGroups!="") title=title+" <img src='"+style.PicLock+"' align=absmiddle border=0 alt=限会员>";
			return title;
		}
		protected void OnRowUpdated(Object sender, OleDbRowUpdatedEventArgs args)
		{
			myCommand.CommandText="SELECT @@IDENTITY";
			if (args.StatementType == StatementType.Insert)
				newID=(int)myCommand.ExecuteScalar();
		}
	}
}

/*
 * Admin page that rebuilds stored counters by counting rows in the live tables. One button resets
 * the article, picture-news, topic, column and per-admin counts plus the site totals in const. The
 * other resets the per-group and total member counts. Both handlers share the inherited myCommand
 * and myReader in the same way: they read all ids of a table into a list, close the reader, then
 * run a count query and an update for each id. The outcome or the exception message goes to
 * myLabel.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Collections;

namespace Article.Admin
{
	public class ResetNum : BasePage
	{
		public Label myLabel;
		public System.Web.UI.HtmlControls.HtmlForm MyForm;
		public void Page_Load(Object sender,EventArgs E) 
		{
			// For users whose Class is not 1, Visible=false stops the page rendering at all; for
			// others the status label starts empty on every load.
			if(user.Class != 1) Page.Visible =false;
			else myLabel.Text="";
		}

		public void Submit_OnClick(Object sender,EventArgs E) 
		{
			if (Page.IsPostBack==true)
			{
				string strSql;
				int count;
				// Holds the ids of the table being processed and is cleared before each section,
				// so the id reader can be closed before the per-id queries reuse myCommand.
				ArrayList myArray=new ArrayList();
				
				strSql ="select classid from Aclass";
				myCommand.CommandText=strSql;
				try
				{
					myReader=myCommand.ExecuteReader();
					while (myReader.Read())
					{
						myArray.Add(myReader.GetInt32(0));
					}
					// The reader must be closed before the loop, because the loop issues new
					// queries through the same command.
					myReader.Close();
					// For each class, articles with imgnews 0 go to articleNum and those with -1
					// go to imgnewsNum. For example, three articles at 0 and two at -1 give 3 and
					// 2; articles with any other imgnews value count toward neither.
					for(int i=0;i<myArray.Count;i++)
					{
						//更新Aclass(class)中所有论坛的文章数和专题数
						myCommand.CommandText="select count(*) from article where imgnews=0 and classID=" + myArray[i];
						myReader=myCommand.ExecuteReader();
						myReader.Read();
						// count(*) always returns one row, so a single Read is enough before
						// GetInt32(0).
						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update Aclass set articleNum=" + count +" where classID=" + myArray[i];
						myCommand.ExecuteNonQuery();

						
						myCommand.CommandText="select count(*) from article where imgnews=-1 and classID=" + myArray[i];
						myReader=myCommand.ExecuteReader();
						myReader.Read();
						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update Aclass set imgnewsNum=" + count +" where classID=" + myArray[i];
						myCommand.ExecuteNonQuery();

						myCommand.CommandText="select count(*) from Atopic where classID=" + myArray[i];
						myReader=myCommand.ExecuteReader();
						myReader.Read();
						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update Aclass set topicNum=" + count +" where classID=" + myArray[i];
						myCommand.ExecuteNonQuery();
					}

					myArray.Clear();

					myCommand.CommandText="select NclassID from ANclass";
					myReader=myCommand.ExecuteReader();
					while (myReader.Read())
					{
						myArray.Add(myReader.GetInt32(0));
					}
					myReader.Close();
					// This count covers every article with the NclassID, whatever its imgnews
					// value.
					for(int i=0;i<myArray.Count;i++)
					{
						//更新专栏(ANclass)中所有论坛的文章数
						myCommand.CommandText="select count(*) from article where NclassID=" + myArray[i];
						myReader=myCommand.ExecuteReader();
						myReader.Read();
						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update ANclass set NarticleNum=" + count +" where NclassID=" + myArray[i];
						myCommand.ExecuteNonQuery();
					}

					myArray.Clear();

					myCommand.CommandText="select topicID from Atopic";
					myReader=myCommand.ExecuteReader();
					while (myReader.Read())
					{
						myArray.Add(myReader.GetInt32(0));
					}
					myReader.Close();
					for(int i=0;i<myArray.Count;i++)
					{
						//更新专题(TOPIC)中的所有论坛的文章数
						myCommand.CommandText="select count(*) from article where topicID=" + myArray[i];
						myReader=myCommand.ExecuteReader();
						myReader.Read();
						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update Atopic set newsNum=" + count +" where topicID=" + myArray[i];
						myCommand.ExecuteNonQuery();
					}

					myArray.Clear();

					myCommand.CommandText="select ID from Admin";
					myReader=myCommand.ExecuteReader();
					while (myReader.Read())
					{
						myArray.Add(myReader.GetInt32(0));
					}
					myReader.Close();
					// An admin's addNum is the number of articles whose userID equals that admin's
					// ID.
					for(int i=0;i<myArray.Count;i++)
					{
						//更新管理员的文章数
						myCommand.CommandText="select count(*) from article where userID=" + myArray[i];
						myReader=myCommand.ExecuteReader();
						myReader.Read();
						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update Admin set addNum=" + count +" where ID=" + myArray[i];
						myCommand.ExecuteNonQuery();
					}

					//更新数据库中记录系统设置的信息
					myCommand.CommandText="select count(*) from article";
					myReader=myCommand.ExecuteReader();
					myReader.Read();
					count=myReader.GetInt32(0);
					myReader.Close();
					// These const updates have no where clause, so every const row receives the
					// totals. articleNum counts all articles and hiddenNum counts the article_nc
					// table.
					myCommand.CommandText="update const set articleNum=" + count;
					myCommand.ExecuteNonQuery();

					myCommand.CommandText="select count(*) from article_nc";
					myReader=myCommand.ExecuteReader();
					myReader.Read();
					count=myReader.GetInt32(0);
					myReader.Close();
					myCommand.CommandText="update const set hiddenNum=" + count;
					myCommand.ExecuteNonQuery();

					myCommand.CommandText="select count(*) from article where ImgNews=-1";
					myReader=myCommand.ExecuteReader();
					myReader.Read();
					count=myReader.GetInt32(0);
					myReader.Close();
					myCommand.CommandText="update const set imgNewsNum=" + count;
					myCommand.ExecuteNonQuery();

					myCommand.CommandText="select count(*) from remark";
					// ExecuteScalar returns the first column of the first row, which here is the
					// count, unboxed as int.
					count=(int)myCommand.ExecuteScalar();
					myCommand.CommandText="update const set remarkNum=" + count;
					myCommand.ExecuteNonQuery();

					myLabel.Text="更新新闻数成功!";
					// The cache is cleared only after every update succeeds. On an exception the
					// catch shows the message, and updates already executed remain written.
					ClearCache();
				}
				catch(Exception e)
				{
					myLabel.Text="发生错误<br>原因:" + e.Message;
				}
				finally
				{
					// Runs after success or failure, so the status message is shown either way.
					myLabel.Visible=true;
				}
			}
		}


		public void Submit1_OnClick(Object sender,EventArgs E) 
		{
			if (Page.IsPostBack==true)
			{
				string strSql;
				int count;
				ArrayList myArray=new ArrayList();
				
				strSql ="select id from groups";
				myCommand.CommandText=strSql;
				try
				{
					myReader=myCommand.ExecuteReader();
					while (myReader.Read())
					{
						myArray.Add(myReader.GetInt32(0));
					}
					myReader.Close();
					for(int i=0;i<myArray.Count;i++)
					{
						// groupid holds a comma-separated list, and the four patterns match the id
						// alone, first, last or in the middle. For id 12, "3,12,7" matches
						// '%,12,%', while "112" and "12x" match none of the patterns.
						myCommand.CommandText="select count(*) from member where groupID='" + myArray[i] + "' or groupid like '" + myArray[i] + ",%' or groupid like '%," + myArray[i] + "' or groupid like '%," + myArray[i] + ",%' ";
						myReader=myCommand.ExecuteReader();
						myReader.Read();

						count=myReader.GetInt32(0);
						myReader.Close();
						myCommand.CommandText="update groups set memberNum=" + count +" where ID=" + myArray[i];
						myCommand.ExecuteNonQuery();
					}

					myCommand.CommandText="select count(*) from member";
					myReader=myCommand.ExecuteReader();
					myReader.Read();
					count=myReader.GetInt32(0);
					myReader.Close();
					myCommand.CommandText="update const set memberNum=" + count;
					myCommand.ExecuteNonQuery();

					// ncmemberNum comes from the separate member_nc table, not from member.
					myCommand.CommandText="select count(*) from member_nc";
					myReader=myCommand.ExecuteReader();
					myReader.Read();
					count=myReader.GetInt32(0);
					myReader.Close();
					myCommand.CommandText="update const set ncmemberNum=" + count;
					myCommand.ExecuteNonQuery();
					
					// Unlike the article reset, this handler neither calls ClearCache nor sets
					// myLabel visible.
					myLabel.Text="更新会员数成功!";
				}
				catch(Exception e)
				{
					myLabel.Text="发生错误<br>原因:" + e.Message;
				}
			}
		}
	}
}

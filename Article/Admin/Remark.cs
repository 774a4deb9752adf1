/*
 * Admin page that lists comment rows from the remark table, newest first and one page at a time,
 * and lets the user delete them. Page_Load reads the article id from the query string, checks the
 * "remarks" permission and binds the grid on the first request. BindGrid first reads a total
 * count, either from stored counters or from a count(*) for a keyword search on one column, then
 * builds the page query and the pager links from that total. Delete lowers the stored counters
 * before removing the row. All SQL goes through the shared myCommand, and its parameters are
 * cleared around each use.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Article.Admin
{    
	public class Remark : BasePage	
	{	
     		public System.Web.UI.WebControls.Label myLabel;         
		public System.Web.UI.HtmlControls.HtmlForm myForm;
		public System.Web.UI.WebControls.DataGrid MyDataGrid;
            public System.Web.UI.WebControls.Label PageList;
		/// <summary>
		/// A value of 0 means comments from all articles are shown; a positive value limits both
		/// the count and the list to that article.
		/// </summary>
		public int articleid;
		public void Page_Load(Object sender, EventArgs E) 
		{
			myLabel.Visible=false;
            if (Request.QueryString["id"]!=null)
                  articleid=int.Parse(Request.QueryString["id"]);
            else
                 articleid=0;
            // The permission check runs before any data access; if it fails, the form is hidden
            // and only the message label is shown.
            if(!HaveRight())
			{
				myLabel.Visible=true;
				myForm.Visible=false;
				return;
			}
			// Binding happens only on the first request, because the delete handler rebinds the
			// grid itself.
			if (!Page.IsPostBack)
				BindGrid();
		}
		private bool HaveRight()
		{   
			if(!user.HavePopedom(user.Popedom,"remarks"))
			{
				myLabel.Text="<br><font color=red>您无权管理评论！";
				return false;
			}
			return true;
		}
		public void MyDataGrid_Delete(Object sender,DataGridCommandEventArgs e)
		{
			int id=(int)MyDataGrid.DataKeys[e.Item.ItemIndex];
			
			String myCommandText="Delete from remark where remarkid="+id;
            int articleid;
            // The owning article is looked up before the delete so that its remarkNum and the
            // global counter in const can both be lowered. If no row matches, the counters are
            // left alone but the delete still runs.
            myCommand.CommandText="select articleid from remark where remarkid="+id;
            myReader=myCommand.ExecuteReader();
            if(myReader.Read())
            {
                articleid=(int)myReader["articleid"];
                // The reader is closed before ExecuteNonQuery because the same command is reused.
                myReader.Close();
                myCommand.CommandText="update article set remarkNum=remarkNum-1 where articleid="+articleid;
                myCommand.ExecuteNonQuery();
                myCommand.CommandText="update const set remarkNum=remarkNum-1";
                myCommand.ExecuteNonQuery();
            }
            else
                myReader.Close();

			myCommand.CommandText =myCommandText;
			myCommand.ExecuteNonQuery();
			
			myLabel.Text="<br>删除成功！";
			myLabel.Visible=true;
			BindGrid();
		}
		/// <summary>
		/// Returns true only for non-empty names made of letters, digits or '_', so "body" passes
		/// and "body desc" fails. The column name is pasted into the SQL text, since it cannot be
		/// passed as a parameter.
		/// </summary>
		private static bool IsColumnName(string name)
		{
			if(name==null || name=="")
				return false;
			foreach(char ch in name)
			{
				if(!char.IsLetterOrDigit(ch) && ch!='_')
					return false;
			}
			return true;
		}
		private void BindGrid() 
		{
			int page_number;
            string keyword="";
            string where="";
            if (Request.QueryString["keyword"]!=null)
                keyword=Talradex.Encode.Encode.StrEncode(Request.QueryString["keyword"]);
            if (Request.QueryString["where"]!=null)
                where=Talradex.Encode.Encode.StrEncode(Request.QueryString["where"]);
            if(!IsColumnName(where))
                where="";
            // The keyword is wrapped for a substring LIKE match, so "abc" becomes "%abc%".
            string pattern="%"+keyword+"%";
            string byNews=articleid>0 ? "articleid="+articleid+" and " : "";
            myCommand.Parameters.Clear();
            // Search mode needs both a keyword and a valid column. In other cases the total comes
            // from the stored remarkNum counters instead of counting rows.
            if(keyword!="" && where!="")
            {
                myCommand.CommandText="select count(*)  from remark where "+byNews+Talradex.Encode.Encode.SqlEncode(where)+" like ?";
                myCommand.Parameters.AddWithValue("@keyword",pattern);
                myLabel.Text="搜索 <b>"+keyword+"</b> 的结果";
                myLabel.Visible=true;
            }
            else if(articleid>0)
                myCommand.CommandText = "select top 1 remarkNum from article where articleid="+articleid;
			else
                myCommand.CommandText = "select top 1 remarkNum from const ";

			DataSet myDataSet=new DataSet();
			myAdapter.Fill(myDataSet);
			myCommand.Parameters.Clear();

			// With 45 rows and a PageSize of 20, the page count is ceil(2.25) = 3. With zero rows
			// it is 0, so any requested page is reset to 1.
			int pageCount=Convert.ToInt32(Math.Ceiling(Convert.ToDouble(myDataSet.Tables[0].Rows[0][0])/myConst.PageSize));
			if (Request.QueryString["page"]!=null)
				page_number=int.Parse(Request.QueryString["page"]);
			else
			  page_number=1;
			if (page_number>pageCount)
				page_number=1;

			Talradex.Pager.Pager p;
            
            if(keyword!="" && where!="")
            {
                p=new Talradex.Pager.Pager(page_number,(int)myDataSet.Tables[0].Rows[0][0],myConst.PageSize,"&id="+articleid+"&keyword="+keyword+"&where="+where);
                if (page_number==1)
                {
					myCommand.CommandText="select top "+myConst.PageSize+" remarkID,body,username,ip from remark where "+byNews+Talradex.Encode.Encode.SqlEncode(where)+" like ? order by remarkid desc";
					myCommand.Parameters.AddWithValue("@keyword",pattern);
                }
				else
                {
                    // For page 3 with a PageSize of 20, the subquery takes the 40 newest ids, and
                    // the outer query returns the next 20 ids below all of them. The statement has
                    // two ? placeholders, so the pattern is added twice in positional order.
                    myCommand.CommandText="select top "+myConst.PageSize+" remarkID,body,username,ip from remark where "+byNews+Talradex.Encode.Encode.SqlEncode(where)+" like ?  and remarkid<all(select top "+myConst.PageSize*(page_number-1)+" remarkID from remark  where "+byNews+Talradex.Encode.Encode.SqlEncode(where)+" like ?  order by remarkid desc) order by remarkid desc";
                    myCommand.Parameters.AddWithValue("@keyword1",pattern);
                    myCommand.Parameters.AddWithValue("@keyword2",pattern);
                }
            }
            else if(articleid>0)
            {			
				p=new Talradex.Pager.Pager(page_number,(int)myDataSet.Tables[0].Rows[0][0],myConst.PageSize,"&id="+articleid);
				if (page_number==1)
					myCommand.CommandText="select top "+myConst.PageSize+" remarkID,body,username,ip from remark where articleid="+ articleid+" order by remarkid desc";
				else
					myCommand.CommandText="select top "+myConst.PageSize+" remarkID,body,username,ip from remark where articleid="+articleid+" and remarkid<all(select top "+myConst.PageSize*(page_number-1)+" remarkID from remark where articleid="+articleid+" order by remarkid desc) order by remarkid desc";
            }
			else
            {
                p=new Talradex.Pager.Pager(page_number,(int)myDataSet.Tables[0].Rows[0][0],myConst.PageSize,"&id="+articleid);
				if (page_number==1)
					myCommand.CommandText="select top "+myConst.PageSize+" remarkID,body,username,ip from remark order by remarkid desc";
				else
					myCommand.CommandText="select top "+myConst.PageSize+" remarkID,body,username,ip from remark where remarkid<all(select top "+myConst.PageSize*(page_number-1)+" remarkID from remark order by remarkid desc) order by remarkid desc";
            }
            PageList.Text=p.Text;
		
			// The count table is cleared so that only the page rows are bound to the grid.
			myDataSet.Clear();
			myAdapter.Fill(myDataSet,"remark"); 
			myCommand.Parameters.Clear();
			MyDataGrid.DataSource=myDataSet.Tables["remark"].DefaultView;
			MyDataGrid.DataBind();
		}

	
	}
}

/*
 * Admin page that lists topics joined to their classes in a paged DataGrid and lets a user whose
 * Class is 1 rename or delete them. Page_Load sets myConst, whose connection string every handler
 * uses. The edit, cancel, page and update handlers change grid state and then call BindGrid to
 * re-query and rebind. Delete is refused while a topic still has news. On success it also lowers
 * the parent class's topicnum.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using System.Data.SqlClient;
using Talradex;
using Talradex.Users;
using Talradex.Consts;
namespace Article.Admin
{
	/// <summary>
	/// topic 的摘要说明。
	/// </summary>
	public class Topic : BasePage
	{
		public System.Web.UI.WebControls.DataGrid MyDataGrid;
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.HtmlControls.HtmlForm myForm;

		public void Page_Load(Object sender, EventArgs E)
		{
			// Set on every request, postbacks included, because each handler reads ConnString from
			// it.
			myConst=new MyConst(MapPath(""));
			myLabel.Style["text-align"]="center";
			myLabel.Visible=false;
			Users myUser=NewUser();
			// Any other Class value hides the whole page. The grid is bound only on first load,
			// and later postbacks rely on view state.
			if(myUser.Class!=1)
			{
				Page.Visible=false;
			}
			else
			{
				if(!Page.IsPostBack)
				{	
					BindGrid();	
				}			
			}
		}
		public void MyDataGrid_Edit(Object sender, DataGridCommandEventArgs e) 
		{
			MyDataGrid.EditItemIndex = e.Item.ItemIndex;
			BindGrid();
		}

		public void MyDataGrid_Cancel(Object sender, DataGridCommandEventArgs e) 
		{
			MyDataGrid.EditItemIndex = -1;
			BindGrid();
		}

		public void MyDataGrid_Delete(Object sender, DataGridCommandEventArgs e) 
		{
			myLabel.Visible=true;
			//SQL查询语句，MyDataGrid的DataKeyField值就是记录行的查询关键字
			String strSQL;
			int classID;
			strSQL="select newsNum,classid from ATopic where topicid="+MyDataGrid.DataKeys[e.Item.ItemIndex];
			OleDbConnection conn=new OleDbConnection(myConst.ConnString);
			OleDbDataAdapter objAdapter = new OleDbDataAdapter(strSQL,conn);
			DataSet ds=new DataSet();
			objAdapter.Fill(ds,"topic");
			// A positive newsNum blocks deletion. For example, newsNum 3 shows the message and
			// skips the rebind.
			if((int)ds.Tables[0].Rows[0][0]>0)
			{
				myLabel.Text="不能删除有新闻的专题，请先删除该专题下的新闻！";	
			}
			else
			{
				classID=(int)ds.Tables[0].Rows[0][1];
				strSQL="Delete from Atopic where topicid="+MyDataGrid.DataKeys[e.Item.ItemIndex];
				OleDbCommand mycommand=new OleDbCommand(strSQL,conn);
				try
				{
					conn.Open();
					mycommand.ExecuteNonQuery();
					// Runs on the same open connection right after the delete, so the class's
					// topic count drops by one to match.
					mycommand.CommandText="update Aclass set topicnum=topicnum-1 where classid="+classID;
					mycommand.ExecuteNonQuery();
					conn.Close();
					myLabel.Text="<br>删除成功！";
				}
				catch
				{
					conn.Close();
					myForm.Visible=false;
					myLabel.Text="<br>发生错误请重试";	
				}
				BindGrid();	
			}
		}

		public void MyDataGrid_Page(Object sender, DataGridPageChangedEventArgs e) 
		{
			MyDataGrid.CurrentPageIndex = e.NewPageIndex;
			BindGrid();
		}

		public void MyDataGrid_Update(Object sender, DataGridCommandEventArgs e) 
		{
			//获取传回结果
			TextBox newTopic=((TextBox)e.Item.Cells[1].Controls[0]);

			
			//建立SQL命令
			String strSQL = "update ATopic set Topic=?"
				+" where topicID=" + MyDataGrid.DataKeys[e.Item.ItemIndex];
			//新建Connection和Command对象
			OleDbConnection conn=new OleDbConnection(myConst.ConnString);
			OleDbCommand mycommand=new OleDbCommand(strSQL,conn);
			// OleDb binds ? placeholders by position, so only this parameter's order matters, not
			// its name.
			mycommand.Parameters.AddWithValue("@Topic", newTopic.Text);
			//更新数据库
			try
			{				
				conn.Open();
				mycommand.ExecuteNonQuery();
				conn.Close();
				myLabel.Text="<br>修改专题成功!";
				// Clearing the edit index before rebinding returns the row to read-only display.
				MyDataGrid.EditItemIndex=-1;
				BindGrid();
			}
			catch
			{
				conn.Close();
				myForm.Visible=false;
				myLabel.Text="<br>修改专题发生错误";
				
			}
			finally
			{
				myLabel.Visible=true;
				myLabel.Style["text-align"]="center";
			}
		}
		
		public void BindGrid() 
		{
			// The inner join shows only topics whose classID matches an Aclass row, sorted by
			// class.
			string	SQLstmt="select * from Aclass inner join ATopic on Aclass.classID=ATopic.classID order by class";
			OleDbConnection myConn;
			myConn=new OleDbConnection(myConst.ConnString);
			OleDbDataAdapter objAdapter = new OleDbDataAdapter(SQLstmt,myConn);
			DataSet ds=new DataSet();
			objAdapter.Fill(ds,"Aclass");

			MyDataGrid.DataSource = ds.Tables["Aclass"].DefaultView;
			MyDataGrid.PagerStyle.Mode=PagerMode.NumericPages;
			MyDataGrid.PageSize=myConst.PageSize;
			MyDataGrid.DataBind();
		}


	}
}

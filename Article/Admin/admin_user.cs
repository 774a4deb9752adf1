namespace Article.Admin
{
	using System;
			using System.Data;
			using System.Collections;
			using System.Web;
			using System.Web.Security;
			using System.Web.UI;
			using System.Web.UI.WebControls;
			using System.Web.UI.WebControls.WebParts;
			using System.Web.UI.HtmlControls;

	public class User : Article.Admin.BasePage
	{
		public Label myLabel;
		public HtmlForm myForm;
		public DataGrid MyDataGrid;
		public Hashtable ClassIndex;

		#region 页面加载事件
		public void Page_Load(object sender, EventArgs E)
		{
			// Only accounts whose Class is 1 can use this page; for anyone else the page is hidden
			// and the grid is never bound.
			if(user.Class != 1)
			{
				this.Page.Visible = false;
			}
			else
			{
				myLabel.Style["text-align"]="center";
				myLabel.Visible=false;
				
				// Binding only on the first load lets postbacks keep the grid's view state, so the
				// edit, cancel and delete handlers still find their rows.
				if (!this.Page.IsPostBack)
					BindGrid(); 
			}
		}
		#endregion

		#region 各个按钮的触发事件
		public void MyDataGrid_Edit(object sender, DataGridCommandEventArgs e)
		{
			// Puts the clicked row into edit mode; the grid has to be rebound before the change
			// shows.
			MyDataGrid.EditItemIndex = e.Item.ItemIndex;

			BindGrid();       
		}

		public void MyDataGrid_Cancel(object sender, DataGridCommandEventArgs e)
		{
			// An index of -1 means no row is in edit mode.
			MyDataGrid.EditItemIndex = -1;
			BindGrid();
		}


		public void MyDataGrid_Delete(object sender, DataGridCommandEventArgs e)
		{
			int id;
			// The row's data key is read as the admin id; if it doesn't parse, id stays 0.
			int.TryParse(Convert.ToString(MyDataGrid.DataKeys[e.Item.ItemIndex]), out id);
			string strSql = "Delete from Admin where id=" + id;
			myCommand.CommandText = strSql;

			try
			{
				myCommand.ExecuteNonQuery();
				myLabel.Text="<br>删除成功！";
				myLabel.Visible=true;
			}
			catch
			{
				// On failure the form is hidden, so only the error message is left on the page.
				myForm.Visible=false;
				myLabel.Text="<br>发生错误请重试";
				myLabel.Visible=true;
			}
			// Rebinding after the delete refreshes the grid.
			BindGrid();
		}
		#endregion

		#region 绑定数据
		public void BindGrid()
		{
			string strSql = "select * from Admin";
						
			myCommand.CommandText = strSql;
			DataSet objDataSet = new DataSet();
			myAdapter.Fill(objDataSet,"Admin");

			MyDataGrid.DataSource = objDataSet.Tables["Admin"].DefaultView;
			MyDataGrid.DataBind();
		}
		#endregion

		private string GetUserClass(int i)
		{
			ClassIndex = new Hashtable();
			ClassIndex[1] = "系统管理员";
			ClassIndex[2] = "新闻管理员";
			ClassIndex[3] = "新闻录入员";

			// Keys other than 1, 2 or 3 aren't in the table, so the lookup returns null.
			return (string)ClassIndex[i];
		}
		#region 绑定数据到grid中
		public string GetPopeLink(int id, int flag)
		{
			string str;
			str = GetUserClass(flag);           
			// Class 1 gets plain text with no link; any other class links to admin_popedom.aspx
			// with the row id, so id 7 with flag 2 gives a link to admin_popedom.aspx?id=7.
			if (flag == 1) //如果是管理员
			{
				return str;
			}
			else
			{
				return "<a href=admin_popedom.aspx?id=" + id + ">" + str + "</a>";
			}
		}

		protected string StringToStar(string str)          //用来把密码中的字符变成*号
		{
			// Always returns six stars, whatever the input.
			return "******";
		}
		#endregion		

		
	}
}

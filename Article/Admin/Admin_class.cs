/*
 * Admin page for top-level article categories that only users with Class 1 can see. It lists
 * Aclass rows by orderid in a paged grid, refuses to delete a category that still has
 * subcategories in ANclass or articles, and moves a category up or down by renumbering orderid.
 * Each successful change clears the "class" cache and rebinds the grid.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Article.Admin{
	public class Class:Article.Admin.BasePage{
	public Label myLabel;
	public HtmlForm myForm;
	public DataGrid MyDataGrid;
	public void Page_Load(Object sender,EventArgs E){
		myLabel.Text="";
		if (user.Class!=1)
			Page.Visible = false;
		else
		{
			if (!Page.IsPostBack)
				BindGrid();
		}
	}
	public void MyDataGrid_Delete(Object sender,DataGridCommandEventArgs e){
		string SQL = "select count(*) from ANclass where classid="+(int)MyDataGrid.DataKeys[e.Item.ItemIndex];
		myCommand.CommandText=SQL;
		DataSet DS = new DataSet();
		myAdapter.Fill(DS,"ANclass");
		// The single cell holds the count(*) result, so any subcategory blocks the delete.
		if ((int)DS.Tables[0].Rows[0][0]>0)
			myLabel.Text="不能删除含有二级分类的分类，请先删除分类下的二级分类！";
		else
		{
			myAdapter.SelectCommand.CommandText="select count(*) from article where classid="+(int)MyDataGrid.DataKeys[e.Item.ItemIndex];
			// Reset drops the ANclass table, so Tables[0] below is the article count.
			DS.Reset();
			myAdapter.Fill(DS,"article");
			if ((int)DS.Tables[0].Rows[0][0]>0)
				myLabel.Text="不能删除含有文章的分类，请先删除分类下的文章！";
			else
			{
				string SQLDel="Delete from Aclass where classid="+(int)MyDataGrid.DataKeys[e.Item.ItemIndex];
				myCommand.CommandText=SQLDel;
				try
				{
					myCommand.ExecuteNonQuery();
					myLabel.Text="删除成功！";
					ClearCache("class");
				}
				catch
				{
					myLabel.Text="发生错误请重试";
				}
				// Rebinds even after a failed delete, so the grid shows the table as stored.
				BindGrid();
			}
		}
	}
	public void MyDataGrid_ItemCommand(Object sender,DataGridCommandEventArgs e){
		string oSQL;
		int classid= (int)MyDataGrid.DataKeys[e.Item.ItemIndex];
		//根据要更改的ID确定其下移或上移
		bool up;
		if (((LinkButton)(e.CommandSource)).CommandName=="up")
			up = true;
		else if (((LinkButton)(e.CommandSource)).CommandName=="down")
			up = false;
		else 
			return;
		oSQL = "select orderid,classid from Aclass order by orderid";
		myCommand.CommandText=oSQL;
		myCB.RefreshSchema();
		DataSet DS = new DataSet();
		myAdapter.Fill(DS,"class"); 
		// Each row's orderid becomes its position 0..n-1, which closes gaps, and the chosen row
		// swaps with a neighbour. For example, moving the row at i=2 up gives row 1 the value 2
		// and row 2 the value 1.
		for (int i=0;i<DS.Tables[0].Rows.Count;i++)
		{
			if ((int)DS.Tables[0].Rows[i]["classid"]!=classid)	//非要更改的ID项
				DS.Tables[0].Rows[i]["orderid"] = i;
			else				//要更改的ID项
			{
				if (up && i>0)	//上调
				{
					DS.Tables[0].Rows[i-1]["orderid"] = i;
					DS.Tables[0].Rows[i]["orderid"] = i-1;
				}
				else if (!up && i<DS.Tables[0].Rows.Count-1)	//下调
				{
					DS.Tables[0].Rows[i]["orderid"] = i+1;
					DS.Tables[0].Rows[i+1]["orderid"] = i;
					// The next row was already given i, so skipping it keeps it from being reset
					// to i+1.
					i = i + 1;		//跳过一行，完成交换
				}
			}
		}
		// Only rows whose orderid changed are written back to Aclass.
		myAdapter.Update(DS,"class");
		ClearCache("class");
		BindGrid();
	}
	public void BindGrid(){
		string mySQL = "select * from Aclass order by orderid";
		myCommand.CommandText=mySQL;
		DataSet DS=new DataSet();
		myAdapter.Fill(DS,"Aclass");
		MyDataGrid.DataSource = DS.Tables["Aclass"].DefaultView;
		MyDataGrid.PageSize = myConst.PageSize;
		MyDataGrid.PagerStyle.Mode=PagerMode.NumericPages;
		MyDataGrid.DataBind();
	}
	}
}

/*
 * Code-behind for an admin page that lists the rows of the groups table in a DataGrid and lets
 * them be edited, renamed or deleted. Page_Load hides the whole page unless the current user's
 * Class is 1. Otherwise it binds the grid on the first request. The grid's Edit, Cancel, Update
 * and Delete events set the edit row or run SQL, then report the outcome through myLabel.
 */
namespace Article.Admin {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.OleDb;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Talradex.Users;

	public class Group : BasePage {
	  public Label myLabel;
	  public HtmlForm myForm;
	  public DataGrid MyDataGrid;
	  public Hashtable ClassIndex;
	  
	  public void Page_Load(object sender, EventArgs E) {
			  myConst = new Talradex.Consts.MyConst(MapPath(""));
		    Users user=NewUser();
			  if (user.Class!=1) Page.Visible=false;
			  else {
				  myLabel.Style["text-align"]="center";
				  myLabel.Visible=false;
				  // Binding only on the first request leaves postbacks to the grid's view state,
				  // so the command handlers below rebind on their own.
				  if (!(Page.IsPostBack)) BindGrid();
			  }
	  }
	  
	  public void MyDataGrid_Edit(Object sender, DataGridCommandEventArgs e)
	  {
	    MyDataGrid.EditItemIndex = e.Item.ItemIndex;
	    BindGrid();
	  }

	  public void MyDataGrid_Cancel(Object sender, DataGridCommandEventArgs e) {
	    MyDataGrid.EditItemIndex = -1;
	    BindGrid();
	  }

	  public void MyDataGrid_Update(Object sender, DataGridCommandEventArgs e) {
	    myLabel.Visible=true;
	    string strTemp,name,remarks;
	    name=((TextBox)e.Item.FindControl("Groupname")).Text.Replace("'","");
	    remarks=((TextBox)e.Item.FindControl("Remarks")).Text.Replace("'","");
	    // The id<>? clause leaves out the row being edited, so saving a group under its current
	    // name does not count as a duplicate.
	    strTemp="select count(*) from groups where name=? and id<>?";
	    OleDbConnection conn=new OleDbConnection(myConst.ConnString);
	    OleDbDataAdapter objAdapter = new OleDbDataAdapter(strTemp,conn);
	    objAdapter.SelectCommand.Parameters.AddWithValue("@name",name);
	    objAdapter.SelectCommand.Parameters.AddWithValue("@id",MyDataGrid.DataKeys[e.Item.ItemIndex]);
	    DataSet ds =new DataSet();
	    objAdapter.Fill(ds,"group");
	    if ((int)ds.Tables[0].Rows[0][0]>0) myLabel.Text="会员组名 "+name+" 已经存在！";
	    else {	    	
	    	// OleDb fills ? placeholders by position and ignores parameter names. The parameters
	    	// added below must follow the same order: name, then remarks, then id.
	    	strTemp="update groups set name=?,";
	    	strTemp+="remarks=";
	    	if (remarks=="") strTemp+="null";
	    	else strTemp+="?";
	    	strTemp+=" where id=?";
		    OleDbCommand myDB= new OleDbCommand(strTemp,conn);
		    myDB.Parameters.AddWithValue("@name",name);
		    if (remarks!="") myDB.Parameters.AddWithValue("@remarks",remarks);
		    myDB.Parameters.AddWithValue("@id",MyDataGrid.DataKeys[e.Item.ItemIndex]);
		    try {
		    	conn.Open();
		    	myDB.ExecuteNonQuery();
		    	conn.Close();
		    	myLabel.Text="<br>修改成功！";
		    }
		    catch {
		    	conn.Close();
		    	// On failure the form is hidden, so only the error text in myLabel stays on the
		    	// page.
		    	myForm.Visible=false;
		    	myLabel.Text="<br>发生错误请重试";
		    }
	    }
	  }
	  
	  public void MyDataGrid_Delete(Object sender, DataGridCommandEventArgs e) {    
		  string sql;
		  sql="Delete from groups where id=?";
		  OleDbConnection conn=new OleDbConnection(myConst.ConnString);
		  OleDbCommand myDB= new OleDbCommand(sql,conn);
		  myDB.Parameters.AddWithValue("@id",MyDataGrid.DataKeys[e.Item.ItemIndex]);
		  try {
		  	conn.Open();
		  	myDB.ExecuteNonQuery();
		  	conn.Close();
		  	myLabel.Text="<br>删除成功！";
		  	myLabel.Visible=true;
		  }
		  catch {
		  	conn.Close();
		  	myForm.Visible=false;
		  	myLabel.Text="<br>发生错误请重试";
		  	myLabel.Visible=true;
		  }
	    // The grid is rebound whether or not the delete succeeded.
	    BindGrid();
	  }
	  
	  public void BindGrid(){
	  		string strTemp;
		    strTemp="select * from groups";
		    OleDbConnection conn=new OleDbConnection(myConst.ConnString);
		    OleDbDataAdapter objAdapter = new OleDbDataAdapter(strTemp,conn);
		    DataSet ds =new DataSet();
		    objAdapter.Fill(ds,"group");
		    MyDataGrid.DataSource=ds.Tables["group"].DefaultView;
		    MyDataGrid.DataBind();	  
	  }

	}
}

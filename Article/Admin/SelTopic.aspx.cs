/*
 * Shows the topics of one class in a paged grid. Page_Load reads classid and formid from the query
 * string and binds the grid only on first load, while page changes rebind it with the new page
 * index.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talradex.Consts;
using Talradex.Users;

namespace Article.Admin
{
	public class SelTopic : BasePage
	{
		public Label myLabel;
		public HtmlForm myForm;
		public DataGrid MyDataGrid;

		public int classid;
		public string formid;

		public void Page_Load(Object sender,EventArgs E)
		{
			myConst=new MyConst(MapPath(""));
			myLabel.Style["text-align"]="center";
			myLabel.Visible=false;

			Users user=NewUser();
			
			if(Request.QueryString["classid"]!=null){
				// Int32.Parse throws on a non-numeric classid, and with no classid at all the page
				// returns before binding.
				classid=Int32.Parse(Request.QueryString["classid"]);
				formid=Request.QueryString["formid"];	
			}
			else return;
			if(!Page.IsPostBack)
				BindGrid();
		}

		public void MyDataGrid_Page(Object sender,DataGridPageChangedEventArgs e){
			// The index is set before BindGrid because the whole result is fetched again and the
			// grid shows only the page at CurrentPageIndex.
			MyDataGrid.CurrentPageIndex=e.NewPageIndex;
			BindGrid();
		}

		public void BindGrid(){
			string strSql="select * from ATopic where Atopic.classid="+classid+" order by topicid desc";
			OleDbConnection objCn=new OleDbConnection(myConst.ConnString);
			OleDbDataAdapter objAdapter=new OleDbDataAdapter(strSql,objCn);
			DataSet objDs=new DataSet();

			objAdapter.Fill(objDs,"Atopic");

			MyDataGrid.DataSource=objDs.Tables["Atopic"].DefaultView;
			MyDataGrid.PagerStyle.Mode=PagerMode.NumericPages;
			MyDataGrid.DataBind();
		}
	}
}

/*
 * Lets an administrator add a user group: on load the page is hidden unless the current user's
 * Class is 1, and on submit it counts existing groups with the entered name, then either reports
 * the duplicate or inserts the name and optional remarks, showing the result in myLabel.
 */
using System;

using Talradex.Users;
using Talradex.Consts;

using System.Data;
using System.Data.OleDb;

namespace Article.Admin

{
	public class GroupAdd:BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.HtmlControls.HtmlForm MyForm;
		public System.Web.UI.WebControls.TextBox Groupname;
		public System.Web.UI.WebControls.TextBox Remarks;

		public void Page_Load(Object sender, EventArgs E)
		{
			// myConst must be set on every load because Submit_OnClick later reads its ConnString.
			myConst=new MyConst(MapPath(""));

			Talradex.Users.Users MyUser=NewUser();
			if (MyUser.Class!=1) Page.Visible=false;	
		}
		
		public void Submit_OnClick(Object sender, EventArgs E)
		{
			myLabel.Visible=true;
			myLabel.Style["text-align"]="center";
			if (Page.IsPostBack && Page.IsValid)
			{
				string sqlstr="select count(*) from groups where name=?";
				OleDbConnection Conn = new OleDbConnection(myConst.ConnString);
				OleDbDataAdapter Adapter = new OleDbDataAdapter(sqlstr,Conn);
				Adapter.SelectCommand.Parameters.AddWithValue("@name",Groupname.Text);
				DataSet ds = new DataSet();
				Adapter.Fill(ds);
				if ((int)ds.Tables[0].Rows[0][0]>0)
					myLabel.Text ="<br>用户组 "+System.Web.HttpUtility.HtmlEncode(Groupname.Text)+" 已经存在";
				else
				{
					// OleDb binds ? placeholders by position, so the order of the AddWithValue
					// calls below must match the placeholders; the parameter names are ignored.
					sqlstr="insert into groups (name, remarks) values(? ";
					// An empty Remarks box stores NULL instead of an empty string, and then no
					// second parameter is added.
					if (Remarks.Text=="") 
						sqlstr+=",null)";
					else
						sqlstr+=",?)";
					OleDbCommand MyComm = new OleDbCommand(sqlstr,Conn);
					MyComm.Parameters.AddWithValue("@name",Groupname.Text);
					if (Remarks.Text!="")
						MyComm.Parameters.AddWithValue("@remarks",Remarks.Text);
					try 
					{	
						Conn.Open();
						MyComm.ExecuteNonQuery();
						Conn.Close();
						myLabel.Text="<br>添加用户组 "+System.Web.HttpUtility.HtmlEncode(Groupname.Text)+" 成功!";
					}
					catch (Exception E2)	
					{
						Conn.Close();
						// After a failure the form is hidden, so only the encoded error text is
						// shown.
						MyForm.Visible=false;
						myLabel.Text="<br>发生错误<br>原因:"+System.Web.HttpUtility.HtmlEncode(E2.Message);
					}
				}
			}
		}

	}
}

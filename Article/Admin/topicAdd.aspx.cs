/*
 * Admin page that adds a topic under a class. Page_Load hides the page unless the user's Class is
 * 1 and, on first load only, fills the ClassID dropdown from Aclass ordered by orderID.
 * Submit_OnClick inserts the topic, then increments that class's topicNum on the same connection
 * and shows the result in myLabel.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using Talradex.Users;
using Talradex.Consts;
namespace Article.Admin
{
	public class TopicAdd:BasePage
	{
		public Label myLabel;
		public HtmlForm MyForm;
		public TextBox TopicName;
		public DropDownList ClassID;
		public void Page_Load(object sender, EventArgs E)
		{				
			// Built on every request, postbacks included, because Submit_OnClick reads
			// myConst.ConnString.
			myConst = new MyConst(MapPath(""));
			Users U = NewUser();
			if (U.Class != 1)
			{
				Page.Visible = false;
			}
			else
			{
				// Binding only on the first load keeps the user's dropdown selection across the
				// postback that Submit_OnClick reads.
				if (!Page.IsPostBack)
				{
					string myQuery = "select * from Aclass order by orderID";
					OleDbConnection myConn = new OleDbConnection(myConst.ConnString);
					OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(myQuery,myConn);				
					DataSet myDataSet = new DataSet();
					myDataAdapter.Fill(myDataSet,"Aclass");
					ClassID.DataSource=myDataSet;
					ClassID.DataTextField="class";
					ClassID.DataValueField="classid";
					ClassID.DataBind();
				}
			}
		}
		public void Submit_OnClick(object sender, EventArgs E)
		{			
			if (Page.IsPostBack)
			{
				if (Page.IsValid)
				{
					string myQuery ="insert into Atopic(Topic,ClassID) values(?,?)";					
					OleDbConnection myConn=new OleDbConnection(myConst.ConnString);
					OleDbCommand myCommand=new OleDbCommand(myQuery,myConn);
					// OleDb placeholders are positional, so values must be added in the order
					// Topic, ClassID.
					myCommand.Parameters.AddWithValue("?",TopicName.Text);
					myCommand.Parameters.AddWithValue("?",ClassID.SelectedItem.Value);
					try
					{
						myConn.Open();
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="update Aclass set topicNum=topicNum+1 where classid=?";
						// The command is reused, so the insert's two parameters are cleared before
						// binding the single classid.
						myCommand.Parameters.Clear();
						myCommand.Parameters.AddWithValue("?",ClassID.SelectedItem.Value);
						myCommand.ExecuteNonQuery();
						myConn.Close();
						// The topic name is HTML-encoded because it is echoed into the label as
						// markup.
						myLabel.Text="<br>添加专题 "+HttpUtility.HtmlEncode(TopicName.Text)+" 成功!";	
					}
					catch
					{
						myConn.Close();
						MyForm.Visible=false;
						myLabel.Text="<br>发生错误";
					}
					finally
					{
						// Runs on success and failure, so the message always shows, centred.
						myLabel.Visible=true;
						myLabel.Style["text-align"]="center";
					}
				}
			}
		}
	}
}

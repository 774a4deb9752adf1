/*
 * Lets an administrator add a new second-level category or edit an existing one, chosen by whether
 * an id arrives in the query string. On first load it fills the parent-category, style and
 * list-style dropdowns from shared inherited members, then loads the stored row into the form when
 * editing. On submit it fills a DataSet with the target row, or an empty table for a new row. It
 * copies the form values into that row and saves it through the shared adapter. After a successful
 * save it clears the "nclass" cache.
 */
namespace Article.Admin 
{
  using System;
  using System.Data;
  using System.Data.OleDb;
  using System.Data.SqlClient;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using System.Web.UI.HtmlControls;

	public class NclassAdd : BasePage 
	{     
	 
		public Label myLabel;
		public HtmlForm myForm;
		public Literal literalTitle;
		public TextBox nclassName;
		public TextBox logo;
		public TextBox newsAd;
		public TextBox headAd;
		public DropDownList classID;
		public DropDownList listStyle;
		public DropDownList styleID;
		public Button Submit;

		protected uint id;

		public void Page_Load(object sender, EventArgs E) 
		{
			// Users whose Class is not 1 get a hidden page, and no lists are bound for them.
			if (user.Class!=1) 
			{
				Page.Visible=false;
				return;
			}
			myLabel.Text = "";
			// An id of 0 means add mode, and any positive id means edit mode. The id is re-read on
			// every request, including postbacks, so that Submit_OnClick knows which mode it is
			// in.
			if (Request.QueryString["id"]==null)
				id = 0;
			else
				id = uint.Parse(Request.QueryString["id"]);
			// Binding happens only on the first request, so on postback the dropdowns keep what
			// the user picked.
			if (!Page.IsPostBack) 
			{
				BindClass();
				BindStyleID();
				BindListStyle();
				if (id > 0) BindEdit();
			}
		}

		private void BindClass() 
		{
			DataSet myDS;

			myDS = new DataSet();
			myCommand.CommandText = "select * from Aclass order by orderID";
			myAdapter.Fill(myDS, "Aclass");
			classID.DataSource = myDS;
			classID.DataTextField = "class";
			classID.DataValueField = "classid";
			classID.DataBind();
		}

		private void BindStyleID() 
		{
			DataSet myDS;
			DataRow myRow;

			myDS = new DataSet();
			myCommand.CommandText = "select name,id,isdefault from style";
			myAdapter.Fill(myDS, "style");
			// An extra row with id 0 is appended after the database styles; because it is last, it
			// becomes the default selection.
			myRow = myDS.Tables[0].NewRow();
			myRow["name"] = "继承风格";
			myRow["id"] = 0;
			myDS.Tables[0].Rows.Add(myRow);
			styleID.DataSource = myDS.Tables[0].DefaultView;
			styleID.DataTextField = "name";
			styleID.DataValueField = "id";
			styleID.DataBind();
			styleID.SelectedIndex = styleID.Items.Count - 1;
		}

		private void BindListStyle() 
		{
			// An entry with value 0 is added to the list-style source and then found by searching
			// the values for "0", rather than by position.
			HTlistStyle.Add("继承方式",0);
			listStyle.DataSource = HTlistStyle;
			listStyle.DataTextField = "key";
			listStyle.DataValueField = "value";
			listStyle.DataBind();
			for(int i = 0; i < listStyle.Items.Count; i++)
			{
 				 if (listStyle.Items[i].Value == "0")
					{
						listStyle.SelectedIndex = i;
						break;
					}
			}
		}

		private void BindEdit() 
		{
			DataSet myDS;
			DataRow myRow;

			myDS = new DataSet();
			myCommand.CommandText = "select * from Anclass where nclassid=" + id;
			myAdapter.Fill(myDS, "nclass");
			if (myDS.Tables[0].Rows.Count > 0)
			{
				myRow = myDS.Tables[0].Rows[0];
				literalTitle.Text = "修改";
				Submit.Text = "修改";
				// Names are saved HTML-encoded, so they are decoded here for editing. If a stored
				// value matches no dropdown item, that dropdown keeps its default.
				nclassName.Text = Server.HtmlDecode(myRow["nclass"].ToString());
				logo.Text = myRow["logo"].ToString();
				newsAd.Text = myRow["newsAd"].ToString();
				headAd.Text = myRow["headAd"].ToString();
				for(int i = 0; i < classID.Items.Count; i++)
				{
 				 if (classID.Items[i].Value == myRow["classid"].ToString())
					{
						classID.SelectedIndex = i;
						break;
					}
				}
				for(int i = 0; i < listStyle.Items.Count; i++)
				{
 				 if (listStyle.Items[i].Value == myRow["liststyle"].ToString())
					{
						listStyle.SelectedIndex = i;
						break;
					}
				}
				for(int i = 0; i < styleID.Items.Count; i++)
				{
 				 if (styleID.Items[i].Value == myRow["styleid"].ToString())
					{
						styleID.SelectedIndex = i;
						break;
					}
				}
			} else 
			{
				Submit.Enabled = false;
				myLabel.Text = "要修改的分类不存在";
			}
		}

		public void Submit_OnClick(Object sender, EventArgs E)
		{
			if (Page.IsPostBack && Page.IsValid) 
			{
				string strSQL;
				string myNclass;
				int maxOrder = 0;

				myNclass = Server.HtmlEncode(nclassName.Text);
				DataSet myDS = new DataSet();
				if (id == 0) 
				{
					// This takes the highest norderid in the chosen parent category. For example,
					// a top value of 4 gives the new row 5, and an empty category leaves it at 0.
					strSQL = "select top 1 norderid from anclass where classid=" + int.Parse(classID.SelectedItem.Value) + " order by norderid desc";
					myCommand.CommandText = strSQL;
					myReader = myCommand.ExecuteReader();
					if (myReader.Read()) maxOrder = (int) myReader["norderid"] + 1;
					myReader.Close();
				}
				// With id 0 no row matches, so the fill gives an empty table whose columns the new
				// row uses.
				myCommand.CommandText = "select nclassid, nclass, classid, liststyle, styleid, logo, newsad, headad, norderid, lastupdate  from Anclass where nclassid=" + id;
				myCB.RefreshSchema(); //刷新查询，以便以下insert语句自动添加成功
				myAdapter.Fill(myDS, "nclass");
				DataRow myRow;
				if (myDS.Tables[0].Rows.Count > 0) 
				{
					myRow = myDS.Tables[0].Rows[0];
				} else 
				 if (id == 0) 
				 {
				 	myRow = myDS.Tables[0].NewRow();
				 	myRow["norderid"] = maxOrder;
				 } else 
				 {
					myLabel.Text = "要修改的分类不存在";
					return;
				 }
				myRow["nclass"] = myNclass;
				myRow["classid"] = classID.SelectedItem.Value;
				myRow["liststyle"] = listStyle.SelectedItem.Value;
				myRow["styleid"] = styleID.SelectedItem.Value;
				// An empty box is written as null rather than as an empty string.
				if (logo.Text == "")
					myRow["logo"] = null;
				else
					myRow["logo"] = logo.Text;
				if (newsAd.Text == "")
					myRow["newsad"] = null;
				else
					myRow["newsad"] = newsAd.Text;
				if (headAd.Text == "")
					myRow["headad"] = null;
				else
					myRow["headad"] = headAd.Text;
				myRow["lastupdate"] = DateTime.Now;
				// Only a new row is added to the table. An edited row is already in it, so Update
				// writes it back as a change.
				if (id == 0) 
				{
					myDS.Tables[0].Rows.Add(myRow);
				}
				try 
				{
					myAdapter.Update(myDS, "nclass");
					if (id == 0)
						myLabel.Text = "<br>添加二级分类 " + myNclass + " 成功!";
					else	
						myLabel.Text = "<br>修改二级分类 " + myNclass + " 成功!";
					// The cache is cleared only after the update succeeds. On failure, Submit is
					// disabled and a generic error is shown instead.
					ClearCache("nclass");
				} catch 
				{
					Submit.Enabled = false;
					myLabel.Text = "<br>发生错误";
				}
			} 
		}

	
	
	}
}

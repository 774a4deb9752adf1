/*
 * Adds a new template record or edits an existing one, picked by the numeric id query parameter.
 * Page_Load hides the page unless the user's class is 1, localizes the title, button and sort list
 * on first load, and calls BindEdit to fill the fields when id is above zero. Submit_OnClick
 * checks that the template file exists, then inserts or updates the row through the shared
 * command, adapter and command builder, and clears the template cache.
 */
using System;
using System.Data;
using System.IO;

namespace Article.Admin
{
	public class TemplateAdd : BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.WebControls.Literal literalTitle;
		public System.Web.UI.HtmlControls.HtmlForm myForm;
		public System.Web.UI.WebControls.TextBox tName;
		public System.Web.UI.WebControls.TextBox tFile;
		public System.Web.UI.WebControls.TextBox tPic;
		public System.Web.UI.WebControls.DropDownList tSort;
		public System.Web.UI.WebControls.Button Submit;
		/// <summary>
		/// Zero means add mode, and a missing id parameter also gives zero; a positive value is the
		/// templateid being edited.
		/// </summary>
		public uint id;
		public void Page_Load(object sender, EventArgs E) {
            lang = GetLanguage("admin_templateadd.aspx");
			if (user.Class != 1) Page.Visible=false;
			else {
				if (Request.QueryString["id"]==null) id = 0; else id = uint.Parse(Request.QueryString["id"]);
				myLabel.Text="";
				if (!Page.IsPostBack) {
					// The item texts are set only on the first load and persist across postbacks
					// through view state.
					tSort.Items[0].Text = lang["template_sort_index"].ToString();
					tSort.Items[1].Text = lang["template_sort_list"].ToString();
					tSort.Items[2].Text = lang["template_sort_show"].ToString();

					if (id>0) {
						literalTitle.Text = lang["modify_text"].ToString();
                        Submit.Text = lang["modify_text"].ToString();

						BindEdit();
					}
					else {
						literalTitle.Text = lang["add_text"].ToString();
                        Submit.Text = lang["add_text"].ToString();
					}
				}
			}
		}

		/// <summary>
		/// Name and picture are HTML-encoded when saved, so they are decoded here; tFile is stored
		/// and shown as typed.
		/// </summary>
		private void BindEdit() {
			DataSet ds = new DataSet();
			myCommand.CommandText = "select * from Atemplate where templateid="+id;
			myAdapter.Fill(ds,"template");
			if (ds.Tables[0].Rows.Count>0) {
				DataRow dr = ds.Tables[0].Rows[0];
				tName.Text = Server.HtmlDecode(dr["tname"].ToString());
				tFile.Text = dr["tFile"].ToString();
				tPic.Text = Server.HtmlDecode(dr["tPic"].ToString());

				// The stored tSort is matched against item values, and if nothing matches the
				// default selection stays.
				for (int i=tSort.Items.Count-1;i>-1;i--) {
					if (tSort.Items[i].Value==dr["tSort"].ToString()) {
						tSort.SelectedIndex = i;
						break;
					}
				}
				// The sort type is fixed once a template exists.
				tSort.Enabled = false;
			}
            else
            {
                // With no matching row, the disabled button keeps the form from being submitted.
                Submit.Enabled = false;
                myLabel.Text = lang["template_not_exist"].ToString();
            }
		}

		public void Submit_OnClick(object sender, EventArgs E) {
			if (Page.IsPostBack && Page.IsValid) {
				string tName = Server.HtmlEncode(this.tName.Text);
				string tSort = Server.HtmlEncode(this.tSort.SelectedItem.Value);
				string tFile = this.tFile.Text;
				string tPic = Server.HtmlEncode(this.tPic.Text);
				DataSet ds = new DataSet();
				if (!File.Exists(Server.MapPath(tFile))) myLabel.Text = lang["template_file_not_exist"].ToString();
				else {
					if (id==0) {
						// No row has templateid 0, so this fills an empty table that carries the
						// columns the command builder needs to generate the insert.
						myCommand.CommandText = "select templateID, tName, tSort, tFile, tPic from aTemplate where templateid=0";
						myCB.RefreshSchema();
						myAdapter.Fill(ds,"template");
						DataRow NewRow = ds.Tables[0].NewRow();
						NewRow["tName"] = tName;
						NewRow["tSort"] = tSort;
						NewRow["tFile"] = tFile;
						// An empty picture field is stored as null, not as an empty string.
						if (tPic=="")
							NewRow["tPic"] = null;
						else
							NewRow["tPic"] = tPic;
						ds.Tables[0].Rows.Add(NewRow);
						myAdapter.Update(ds,"template");
						myLabel.Text = lang["add_success"].ToString();
					}
					else {
						string strSel = "select templateID, tName, tSort, tFile, tPic from aTemplate where templateid="+id;
						myCommand.CommandText = strSel;
						myAdapter.Fill(ds,"template");
						myCB.RefreshSchema();
						if (ds.Tables["template"].Rows.Count==0) {
							myLabel.Text = lang["template_not_exist"].ToString();
							// This early return also skips the cache clear below.
							return;
						}
						DataRow myRow = ds.Tables["template"].Rows[0];
						myRow["tName"] = tName;
						myRow["tSort"] = tSort;
						myRow["tFile"] = tFile;
						if (tPic=="")
							myRow["tPic"] = null;
						else
							myRow["tPic"] = tPic;
						myAdapter.Update(ds, "template");
						ds.Clear();
						myLabel.Text = lang["modify_success"].ToString();
					}
					// Runs after both add and modify so that the cached template data is rebuilt.
					ClearCache("template");
				}
			}
		}
    }
}

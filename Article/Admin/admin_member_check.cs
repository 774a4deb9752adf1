/*
 * Lists pending registrations from member_nc in a paged grid and lets an administrator delete one,
 * approve one or resend its activation code. Page_Load stops at once unless user.Class is 1; on
 * first load it sets the column headers and binds the grid through BindGrid. A row command goes to
 * BindPass, which opens the approval panel, or to Resend. BindPass stores the member id in ihID,
 * which btPass_Onclick reads on postback to either write an activation code or move the row into
 * member. Every statement reuses the one myCommand, so each reader is closed before the next query
 * runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data;
using Talradex;
using Talradex.Users;
using Talradex.Esmtp;

namespace Article.Admin
{
	/// <summary>
	/// Admin page for checking members who are still awaiting approval.
	/// </summary>
	public class MemberCheck:BasePage
	{

		public Label myLabel;
		public System.Web.UI.HtmlControls.HtmlForm myForm;
		/// <summary>
		/// Each row is keyed by its member_nc id through DataKeys.
		/// </summary>
		public DataGrid MyDataGrid;
		/// <summary>
		/// Approval panel, shown only by BindPass while the grid is hidden.
		/// </summary>
		public PlaceHolder phPass;
		public Literal name;
		public CheckBoxList cblGroup;
		/// <summary>
		/// Carries the member id from BindPass across the postback to btPass_Onclick.
		/// </summary>
		public System.Web.UI.HtmlControls.HtmlInputHidden ihID;
		public TextBox tbRemarks; 

		public void Page_Load(object sender, EventArgs E) 
		{
			lang = base.GetLanguage("admin_member_check.aspx");
			// Any other class gets an invisible page, and no handler output or grid binding
			// happens.
			if (user.Class != 1){
				Page.Visible = false;
				return;
			}
			
			// Hidden on every request; handlers that report a result make it visible again.
			myLabel.Visible = false;

			if (!Page.IsPostBack) 
			{
				// Column indexes must match the grid markup order, and column 9 must be a
				// ButtonColumn or this cast throws.
				MyDataGrid.Columns[0].HeaderText = lang["header_name"].ToString();
				MyDataGrid.Columns[1].HeaderText = lang["header_email"].ToString();
				MyDataGrid.Columns[2].HeaderText = lang["header_real_name"].ToString();
				MyDataGrid.Columns[3].HeaderText = lang["header_sex"].ToString();
				MyDataGrid.Columns[4].HeaderText = lang["header_qq"].ToString();
				MyDataGrid.Columns[5].HeaderText = lang["header_city"].ToString();
				MyDataGrid.Columns[6].HeaderText = lang["header_reg_date"].ToString();
				MyDataGrid.Columns[7].HeaderText = lang["header_active_code"].ToString();
				MyDataGrid.Columns[8].HeaderText = lang["header_check"].ToString();
				((ButtonColumn)MyDataGrid.Columns[9]).Text = lang["delete_text"].ToString();
				BindGrid();
			}
		}


		public void MyDataGrid_Delete(object sender, DataGridCommandEventArgs e)
		{
			myLabel.Visible = true;
			// The id comes from the clicked row's data key.
			String mySQL = "Delete from member_nc where id=" +MyDataGrid.DataKeys[e.Item.ItemIndex];
			try
			{
				myCommand.CommandText = mySQL;
				
				int deleted=myCommand.ExecuteNonQuery();
				// The pending-member counter is lowered only when a row was actually removed.
				if (deleted>0)
				{
					myLabel.Text = lang["delete_success"].ToString();
					myCommand.CommandText = "update const set ncmembernum=ncmembernum-1";
					myCommand.ExecuteNonQuery();

					// If the deleted row was alone on a later page, step back one page so the
					// rebind stays within the page count. For example, with 21 rows and page size
					// 10, deleting the only row on page index 2 moves to index 1.
					if (MyDataGrid.Items.Count == 1 && MyDataGrid.CurrentPageIndex > 0)
						MyDataGrid.CurrentPageIndex = MyDataGrid.CurrentPageIndex - 1;
				}
			}
			catch (Exception ex)
			{
				myLabel.Text = lang["delete_fail"].ToString() + "<br>" + ex.Message;
			}
			// Rebinds on both success and failure so the grid reflects the table.
			BindGrid();
		}

		public void MyDataGrid_Page(Object sender,DataGridPageChangedEventArgs e)
		{
			MyDataGrid.CurrentPageIndex = e.NewPageIndex;
			BindGrid();
		}

		public void MyDataGrid_Command(object sender,DataGridCommandEventArgs e)
		{
			int id;
			// The cast assumes every command source in this grid is a LinkButton; command names
			// other than Pass and Resend are ignored here.
			if(((LinkButton)e.CommandSource).CommandName == "Pass")
			{
				id = (int)MyDataGrid.DataKeys[e.Item.ItemIndex];
				BindPass(id);
			}
			else if(((LinkButton)e.CommandSource).CommandName == "Resend")
			{
				id = (int)MyDataGrid.DataKeys[e.Item.ItemIndex];
				Resend(id);
			}
		}


		public void MyDataGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if( e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem )
			{
				// Swaps the row's CSS class while the mouse is over it.
				e.Item.Attributes["onmouseover"] = "this.className='tdbg-dark';";
				e.Item.Attributes["onmouseout"] = "this.className='tdbg';";
			}

			if( e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.EditItem)
			{
				// Column 7 holds the activation code, and an empty cell renders as "&nbsp;". Any
				// other text means a code was already issued, so the button in column 8 becomes a
				// resend button with CommandName Resend. Otherwise it keeps the CommandName set in
				// the markup and gets the approve label.
				LinkButton	passButton = (LinkButton)e.Item.Cells[8].Controls[0];
				if (e.Item.Cells[7].Text != "&nbsp;"){
					passButton.Text = lang["resend_code"].ToString();
					passButton.CommandName = "Resend";
				}
				else
					passButton.Text = lang["check_pass"].ToString();
			}
		}

		/// <summary>
		/// Checks the row before opening the approval panel.
		/// </summary>
		protected void BindPass(int id)
		{
			myCommand.CommandText = "select name, activecode from member_nc where id=" + id;
			myReader = myCommand.ExecuteReader();
			if (!myReader.Read())
			{
				myReader.Close();
				myLabel.Visible = true;
				myLabel.Text = lang["member_not_exist"].ToString();
				return;
			}
			name.Text = myReader["name"].ToString();
			// A non-null activecode means the member was already approved in mail-verify mode, so
			// the panel stays hidden and a back link is shown.
			if (!Convert.IsDBNull(myReader["activecode"]))
			{
				myReader.Close();
				myLabel.Visible = true;
				MyDataGrid.Visible = false;
				phPass.Visible = false;
				myLabel.Text = lang["member_checked"].ToString() + "<a href='javascript:history.back()'>Back</a>";
			}
			else
			{
				myReader.Close();
				MyDataGrid.Visible = false;
				phPass.Visible = true;
				ihID.Value = id.ToString();
				myCommand.CommandText = "select name, id from groups";
				myReader = myCommand.ExecuteReader();
				// Loads every group as a checkbox, showing its name and using its id as the value.
				cblGroup.DataSource = myReader;
				cblGroup.DataTextField = "name";
				cblGroup.DataValueField = "id";
				cblGroup.DataBind();
				myReader.Close();
			}
		}

		/// <summary>
		/// Re-reads the member row instead of relying on the state from BindPass, so a row deleted
		/// or approved in the meantime is reported.
		/// </summary>
		public void btPass_Onclick(Object sender,EventArgs e)
		{
			phPass.Visible = false;
			myLabel.Visible = true;
			int id = int.Parse(ihID.Value);

			string activecode = NewActiveCode();
			string mySQL;
			string membermail;
			string membername;
			string groupList = "";

			DataSet myDS = new DataSet();
			DataRow myRow;

			// Joins the checked group ids with commas; for example, checking ids 2 and 5 gives
			// "2,5". The list stays empty when nothing is checked.
			for (int i=0;i<cblGroup.Items.Count;i++){
					if (cblGroup.Items[i].Selected){
						if (groupList != "")
							groupList += ",";
						groupList += cblGroup.Items[i].Value;
					}
			}

			myCommand.CommandText = "select * from member_nc where id=" + id;
			myAdapter.Fill(myDS,"member");

			if (myDS.Tables["member"].Rows.Count == 0)
			{
				myLabel.Text = lang["member_not_exist"].ToString() + " <a href='?'>Back</a>";
				return;
			}

			myRow = myDS.Tables["member"].Rows[0];
			membermail = myRow["email"].ToString();
			membername = myRow["name"].ToString();
			// Three outcomes: already approved, approve by activation code, or approve directly.
			if (!Convert.IsDBNull(myRow["activecode"]))
			{
				myLabel.Text = lang["member_checked"].ToString();
				return;					
			}
			else if (myConst.MemberRegVerifyMail)
			{
				// In mail-verify mode the row stays in member_nc and only gets the pass date, the
				// optional groups and remarks, and the new code.
				mySQL = "update member_nc set passdate='"+ DateTime.Now.Date +"',";
				if (groupList != "")
					mySQL += "groupid='" + SqlEncode(groupList) + "',";
				if (tbRemarks.Text != ""){
					mySQL += "remarks='" + Server.HtmlEncode(tbRemarks.Text.Replace("'", "''")) + "',";
				}
				mySQL += "activecode='" + activecode + "' ";
				mySQL += " where id=" + id;
				myCommand.CommandText = mySQL;
				myCommand.ExecuteNonQuery();
					
				if (SendCode(membername, membermail, activecode))
					myLabel.Text = lang["check_success_code_mail"].ToString();
				else {
					// When the mail fails, the label shows the address and the code instead.
					myLabel.Text = lang["check_success_code_not_mail"].ToString() + "<br>" + lang["mail_address"].ToString()	+ " " + membermail + " " + lang["mail_code"] + " " + activecode;
				}
			}
			else
			{		
				// Direct approval copies the row into member. The column list must stay in the
				// same order as the values appended below. Empty fields become SQL null.
				mySQL = "insert into member (name, [password], email, question, answer, groupid, qq, icq, msn, male, birthday, ";
				mySQL += "bloodtype, realname, country, province, city, phone, address, postcode, job, edu, school, remarks) values(";
				mySQL += "'" + SqlEncode(myRow["name"].ToString()) + "',";
				mySQL += "'" + SqlEncode(myRow["password"].ToString()) + "',";
				mySQL += "'" + SqlEncode(myRow["email"].ToString()) + "',";
				mySQL += "'" + SqlEncode(myRow["question"].ToString()) + "',";
				mySQL += "'" + SqlEncode(myRow["answer"].ToString()) + "',";
				if (groupList != "")
					mySQL += "'" + SqlEncode(groupList) + "',";
				else
					mySQL += "null,";
				if (myRow["qq"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["qq"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["icq"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["icq"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["msn"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["msn"].ToString()) + "',";
				else
					mySQL += "null,";
				// The cast requires a non-null bool in male; it is written as 1 or 0.
				if ((bool)myRow["male"])
					mySQL += "1,";
				else
					mySQL += "0,";
				if (myRow["birthday"].ToString() != "")
					mySQL +=  "'" + myRow["birthday"] + "',";
				else
					mySQL += "null,";
				if (myRow["bloodtype"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["bloodtype"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["realname"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["realname"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["country"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["country"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["province"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["province"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["city"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["city"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["phone"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["phone"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["address"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["address"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["postcode"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["postcode"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["job"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["job"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["edu"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["edu"].ToString()) + "',";
				else
					mySQL += "null,";
				if (myRow["school"].ToString() != "")
					mySQL += "'" + SqlEncode(myRow["school"].ToString()) + "',";
				else
					mySQL += "null,";
				if (tbRemarks.Text != "")
					mySQL += "'" + SqlEncode(Server.HtmlEncode(tbRemarks.Text)) + "')";
				else
					mySQL += "null)";

				myCommand.CommandText = mySQL;
				myCommand.ExecuteNonQuery();

				// The pending row is removed and both counters are adjusted only after the insert
				// has run.
				myCommand.CommandText = "delete from member_nc where id=" + myRow["id"];
				myCommand.ExecuteNonQuery();
				myCommand.CommandText = "update const set memberNum=memberNum+1, ncmemberNum=ncMemberNum-1";
				myCommand.ExecuteNonQuery();

				if (groupList!="")
				{
					// Raises the member count of each selected group; the list holds ids taken
					// from cblGroup values.
					myCommand.CommandText = "update groups set membernum=membernum+1 where id in(" + groupList + ")";
					myCommand.ExecuteNonQuery();
				}

				// Uses the two-argument overload, which sends the plain welcome mail.
				if (SendCode(membername, membermail))
					myLabel.Text = lang["check_success_mail"].ToString();
				else
					myLabel.Text = lang["check_success_not_mail"].ToString();
			}
		}

		/// <summary>
		/// Returns a six-digit code. Four random bytes form a uint, which is reduced modulo 899999
		/// to 0..899998 and then offset by 100000, giving 100000..999998; for example, a remainder
		/// of 42 yields "100042".
		/// </summary>
		protected string NewActiveCode()
		{
			byte[] bytes = new byte[4];
			using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			return (100000 + (int)(BitConverter.ToUInt32(bytes, 0) % 899999)).ToString();
		}

		/// <summary>
		/// Resends an existing code. A null activecode means the member has not been approved yet,
		/// so there is nothing to send.
		/// </summary>
		protected void Resend(int id)
		{
			MyDataGrid.Visible = false;
			myLabel.Visible = true;
			myCommand.CommandText = "select * from member_nc where id=" + id;
			myReader = myCommand.ExecuteReader();
			if (!myReader.Read())
			{
				myReader.Close();
				myLabel.Text = lang["member_not_exist"].ToString() + "<a href='?'>Back</a>";
				return;
			}
			string membermail = myReader["email"].ToString();
			string membername = myReader["name"].ToString();
			if (Convert.IsDBNull(myReader["activecode"]))
			{
				myReader.Close();
				myLabel.Text = lang["member_not_check"].ToString();
				return;
			}
			string activecode = myReader["activecode"].ToString();
			myReader.Close();
			if (SendCode(membername, membermail, activecode))
				myLabel.Text = lang["code_resend_success"].ToString();
			else {
				myLabel.Text = lang["code_resend_fail"].ToString() + "<br>" + lang["mail_address"].ToString()
					+ " " + membermail + " " + lang["mail_code"].ToString() + " " + activecode;
			}
		}

		/// <summary>
		/// Picks the code templates or the welcome templates by MemberRegVerifyMail. It fills
		/// [sitename], [username] and [siteurl], and [activecode] only in code mail, into the
		/// subject, the text body and the HTML body. Returns the result of Send.
		/// </summary>
		protected bool SendCode(string mname, string memail, string activecode)
		{
			ESmtpMail myMail = new ESmtpMail();
			myMail.From = myConst.SiteEmail;
			myMail.AddRecipient(memail);
			if (myConst.MemberRegVerifyMail)
			{
				myMail.Subject = lang["email_code_subject"].ToString().Replace("[sitename]",myConst.SiteName);
				myMail.Body = lang["email_code_text_body"].ToString().Replace("[sitename]",myConst.SiteName).Replace("[username]",mname);
				myMail.Body = myMail.Body.Replace("[activecode]",activecode).Replace("[siteurl]", myConst.SiteUrl);
				myMail.HtmlBody =lang["email_code_html_body"].ToString().Replace("[sitename]",myConst.SiteName).Replace("[username]",mname);
				myMail.HtmlBody = myMail.HtmlBody.Replace("[activecode]",activecode).Replace("[siteurl]", myConst.SiteUrl);
			}
			else
			{
				myMail.Subject = lang["email_subject"].ToString().Replace("[sitename]",myConst.SiteName);
				myMail.Body = lang["email_text_body"].ToString().Replace("[sitename]",myConst.SiteName).Replace("[username]",mname).Replace("[siteurl]", myConst.SiteUrl);
				myMail.HtmlBody = lang["email_html_body"].ToString().Replace("[sitename]",myConst.SiteName).Replace("[username]",mname).Replace("[siteurl]", myConst.SiteUrl);
			}
			myMail.MailDomain = myConst.SmtpServer;

			return myMail.Send();
		}

		protected bool SendCode(string mname, string memail)
		{
			// The empty code is never substituted, because the non-verify branch has no
			// [activecode] replacement.
			return SendCode(mname, memail, "");
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal; for example,
		/// O'Neil becomes O''Neil. A null argument throws.
		/// </summary>
		protected string SqlEncode(string s)
		{
			return s.Replace("'", "''");
		}
	
		public void BindGrid()
		{		
			String mySQL;
			string keyword;
			string where;

			// Single quotes are stripped from the keyword, since it goes straight into the query
			// text.
			if (Request.QueryString["keyword"]!=null) keyword=Request.QueryString["keyword"].Replace("'","");
			else keyword="";
			if (Request.QueryString["where"]!=null) where=Request.QueryString["where"];
			else where="";
			// Only "name" is accepted as a search field; any other value lists every pending
			// member.
			if (where!="name") where="";
			if (keyword=="" || where=="") mySQL = "select * from member_nc order by id asc";
			else mySQL =" select * from member_nc where name='"+keyword+"' order by id asc";
			
			myCommand.CommandText = mySQL;
			DataSet myDS = new DataSet();
			myAdapter.Fill(myDS,"member");
			MyDataGrid.DataSource = myDS.Tables["member"].DefaultView;
			MyDataGrid.PagerStyle.Mode = PagerMode.NumericPages;
			// Page size is read from settings on every bind, before DataBind applies
			// CurrentPageIndex.
			MyDataGrid.PageSize = myConst.PageSize;  
			MyDataGrid.DataBind();
		}
	}
}

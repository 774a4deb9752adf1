/*
 * Runs a member sign-up page that first shows a statement and then, after the visitor agrees,
 * shows the registration form. On submit, the entered name and email are checked against both the
 * member and member_nc tables, and the new row is inserted into one of them. Which table, and
 * whether an activation code is generated and mailed, depends on the MemberCheck and
 * MemberRegVerifyMail settings. After a successful insert, a counter in the const table is raised.
 * Text fields pass through SqlEncode, so stored values and lookups both use the quote-doubled,
 * HTML-encoded form.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using Talradex;
using Talradex.Esmtp;

namespace Article
{
	public class MemberReg : BasePage
	{
		/// <summary>
		/// Shows status and error text; duplicate-name and duplicate-email messages are added as
		/// separate list items.
		/// </summary>
		public Label myLabel;
		public TextBox name;
		public TextBox password;
		public TextBox email;
		public TextBox question;
		public TextBox answer;		
		public TextBox qq;
		public TextBox icq;
		public TextBox msn;
		public TextBox realname;
		public TextBox country;
		public TextBox province;
		public TextBox city;
		public TextBox phone;
		public TextBox address;
		public TextBox postcode;
		public TextBox school;
		public TextBox birthYear;
		public RadioButtonList male;
		public DropDownList birthMonth;
		public DropDownList birthDay;
		public DropDownList bloodtype;
		public DropDownList job;
		public DropDownList edu;
		/// <summary>
		/// The form and the statement sit in separate placeholders, and the page switches between
		/// them by setting Visible on each.
		/// </summary>
		public PlaceHolder phReg;
		public PlaceHolder phStatement;
		public Button btAgree;
		public Button btDisagree;
		public Button btReg;

		public void Page_Load(Object sender, EventArgs E)
		{
			lang = GetLanguage("memberreg.aspx");
			InitPage();
			InitConst();
			InitStyle();
		
			myLabel.Text = "";

			// When registration is stopped, both panels are hidden on every request, so none of
			// the button handlers can be reached from the page.
			if (myConst.MemberRegStop) 
			{
				phReg.Visible = false;
				phStatement.Visible = false;
				myLabel.Text = myConst.MemberRegStopWords;
			} 
			else if (!Page.IsPostBack) 
			{
				// Both lists are filled only on the first load, from comma-separated language
				// strings, and view state keeps them across postbacks. For example, "a,b" gives
				// two items whose text and value are both the piece of the string.
				string allTypes = lang["job_types"].ToString();
				foreach (string everyType in allTypes.Split(','))
				{
					ListItem li = new ListItem(everyType,everyType);
					job.Items.Add(li);
				}
				string allCT = lang["credential_types"].ToString();
				foreach (string everyCT in allCT.Split(','))
				{
					ListItem li = new ListItem(everyCT,everyCT);
					edu.Items.Add(li);
				}
				btAgree.Text = lang["agree_text"].ToString();
				btDisagree.Text = lang["disagree_text"].ToString();
				btReg.Text = lang["register_text"].ToString();
				// The browser goes back in history and the false return stops the postback, so
				// this button never reaches the server.
				btDisagree.Attributes["onclick"] = "history.back();return false;";
				phReg.Visible = false;
			}
		}	

		public void btAgree_Onclick(Object sender, EventArgs e)
		{
			phStatement.Visible = false;
			phReg.Visible = true;
		}	

		public void btReg_Onclick(Object sender, EventArgs e)
		{
			// Stops here if the page validators fail.
			if (!Page.IsValid) return;

			int r=0;
			string pcode = "";
			bool permitReg=true, toreg;
			bool checkreg = myConst.MemberCheck;
			bool needActive;
			DataSet ds = new DataSet();
			string regsql;
			string mname = SqlEncode(name.Text);
			string memail = SqlEncode(email.Text);

			// A row goes straight into member only when neither moderation nor mail verification
			// is on; otherwise it goes into member_nc.
			if (checkreg || myConst.MemberRegVerifyMail) 
			{
				toreg = false;
			} 
			else 
			{
				toreg = true;
			}

			// A code is made only when mail verification is on and moderation is off, since a
			// moderated member is approved by checking rather than activation.
			if (myConst.MemberRegVerifyMail && !checkreg) 
			{
				needActive = true;
				// 随机生成用户激活码
				byte[] rndBytes = new byte[4];
				using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
				{
					rng.GetBytes(rndBytes);
				}
				// The random value modulo 899999 falls in 0 to 899998, so the code runs from
				// 100000 to 999998 and always has six digits. For example, 1000000 % 899999 =
				// 100001, which gives 200001.
				pcode = (100000 + (int)(BitConverter.ToUInt32(rndBytes, 0) % 899999)).ToString();
			} 
			else 
			{
				needActive = false;
			}

			//检查 USERNAME
			myCommand.CommandText = "select count(*) from member where name='" + mname + "' ";
			ConnOpen();
			r=(int)myCommand.ExecuteScalar();
			if (r>0) 
			{
				myLabel.Text="<li>" + lang["member_exist"].ToString();
				permitReg=false;
			} 
			else 
			{
				myCommand.CommandText = "select count(*) from member_nc where name='" + mname + "' ";
				ConnOpen();
				r=(int)myCommand.ExecuteScalar();
				if (r>0) 
				{
					myLabel.Text="<li>" + lang["member_exist"].ToString();
					permitReg=false;
				}
			}
			//检查 EMAIL
			myCommand.CommandText = "select count(*) from member where email='" + memail + "' ";
			ConnOpen();
			r=(int)myCommand.ExecuteScalar();
			if (r>0) 
			{
				myLabel.Text+="<li>" + lang["email_exist"].ToString();
				permitReg=false;
			} 
			else 
			{
				myCommand.CommandText = "select count(*) from member_nc where email='" + memail + "' ";
				ConnOpen();
				r=(int)myCommand.ExecuteScalar();
				if (r>0) 
				{
					myLabel.Text+="<li>" + lang["email_exist"].ToString();
					permitReg=false;
				}
			}

			// Stops if any duplicate was found; the collected messages stay in the label.
			if (!permitReg) return;

			//注册
			regsql = "insert into " + (toreg ? "member" : "member_nc") + " (name, [password], email, question, answer, qq, icq, msn, male, birthday, ";
			// The activecode column is listed just before school, so its value is appended just
			// before the school value below to keep the order matching.
			regsql += "bloodtype, realname, country, province, city, phone, address, postcode, job, edu" +  (needActive ? ", activecode": "") + ", school) values(";
			regsql += "'" + SqlEncode(name.Text) + "',";
			// The password and the answer are stored as MD5 hex digests, not as the typed text.
			regsql += "'" + FormsAuthentication.HashPasswordForStoringInConfigFile(password.Text,"MD5") + "',";
			regsql += "'" + SqlEncode(email.Text) + "',";
			regsql += "'" + SqlEncode(question.Text) + "',";
			regsql += "'" + FormsAuthentication.HashPasswordForStoringInConfigFile(answer.Text,"MD5") + "',";
			// Empty optional fields are written as SQL null instead of an empty string.
			if (qq.Text != "") regsql += "'" + SqlEncode(qq.Text) + "',"; else regsql += "null,";
			if (icq.Text != "") regsql += "'" + SqlEncode(icq.Text) + "',"; else regsql += "null,";
			if (msn.Text != "") regsql += "'" + SqlEncode(msn.Text) + "',";	else regsql += "null,";
			regsql += male.SelectedItem.Value + ",";
			try 
			{
				// A non-numeric year or a day that does not exist in the month, such as 30 for
				// February, throws, and the catch writes null. Otherwise the date is written using
				// the server's current string format.
				DateTime d = new DateTime(int.Parse(birthYear.Text), int.Parse(birthMonth.SelectedItem.Value), int.Parse(birthDay.SelectedItem.Value));
				regsql += "'" + d + "'," ;
			} 
			catch 
			{
				regsql += "null,";
			}
			// Drop-down values only have their quotes doubled; they are not HTML-encoded.
			if (bloodtype.SelectedItem.Value != "") regsql += "'" + bloodtype.SelectedItem.Value.Replace("'", "''") + "',"; else regsql += "null,";
			if (realname.Text != "") regsql += "'" + SqlEncode(realname.Text) + "'," ; else regsql += "null,";
			if (country.Text != "") regsql += "'" + SqlEncode(country.Text) + "'," ; else regsql += "null,";
			if (province.Text != "") regsql += "'" + SqlEncode(province.Text) + "'," ; else regsql += "null,";
			if (city.Text != "") regsql += "'" + SqlEncode(city.Text) + "'," ; else regsql += "null,";
			if (phone.Text != "") regsql += "'" + SqlEncode(phone.Text) + "'," ; else regsql += "null,";
			if (address.Text != "") regsql += "'" + SqlEncode(address.Text) + "'," ; else regsql += "null,";
			if (postcode.Text != "") regsql += "'" + SqlEncode(postcode.Text) + "'," ; else regsql += "null,";
			if (job.SelectedItem.Value != "") regsql += "'" + job.SelectedItem.Value.Replace("'", "''") + "'," ; else regsql += "null,";
			if (edu.SelectedItem.Value != "") regsql += "'" + edu.SelectedItem.Value.Replace("'", "''") + "'," ; else regsql += "null,";
			if (needActive) regsql += "'" + pcode + "',";
			if (school.Text != "") regsql += "'" + SqlEncode(school.Text) + "')" ; else regsql += "null)";

			try
			{
				myCommand.CommandText = regsql;
				ConnOpen();
				myCommand.ExecuteNonQuery();
				if (toreg) 
				{
					// The counter raised matches the table written to: memberNum for members,
					// ncmemberNum for those waiting.
					myCommand.CommandText = "update const set memberNum=MemberNum+1";
					myCommand.ExecuteNonQuery();
					myLabel.Text = lang["reg_success"].ToString();
				} 
				else 
				{
					myCommand.CommandText = "update const set ncmemberNum=ncMemberNum+1";
					myCommand.ExecuteNonQuery();
					if (needActive) 
					{
						SendCode(name.Text,email.Text,pcode);
						myLabel.Text = lang["reg_success_need_activate"].ToString();
					} 
					else 
					{
						myLabel.Text = lang["reg_success_need_check"].ToString();
					}			
				}		
				// Hides the form only on success; on an exception it stays visible, and the label
				// shows the error message.
				phReg.Visible = false;
			} 
			catch(Exception ee)
			{
				myLabel.Text = lang["reg_fail"].ToString() + "<br>" + ee.Message;
			}
		}

		/// <summary>
		/// Replaces the site name, user name, code and site URL placeholders in the subject and in
		/// both the text and HTML bodies, then returns the result of Send.
		/// </summary>
		protected bool SendCode(string mname, string memail, string activecode) 
		{
			ESmtpMail mail = new ESmtpMail();
			mail.From = myConst.SiteEmail;
			mail.AddRecipient(memail);
			mail.Subject = lang["email_subject"].ToString().Replace("[sitename]", myConst.SiteName);
			mail.Body = lang["email_text_body"].ToString().Replace("[sitename]", myConst.SiteName).Replace("[username]",mname).Replace("[activecode]",activecode).Replace("[siteurl]",myConst.SiteUrl);
			mail.HtmlBody = lang["email_html_body"].ToString().Replace("[sitename]", myConst.SiteName).Replace("[username]",mname).Replace("[activecode]",activecode).Replace("[siteurl]",myConst.SiteUrl);
			mail.MailDomain = myConst.SmtpServer;
			if (mail.Send()==true) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		protected string SqlEncode(string s) 
		{
			// Quotes are doubled before HTML encoding, so the value can be placed inside
			// single-quoted SQL literals.
			s = s.Replace("'", "''");
			s = Server.HtmlEncode(s); 
			return s;
		}
	}
}

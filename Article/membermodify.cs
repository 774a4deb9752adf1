/*
 * Lets a logged-in member edit their profile. On the first load it fills the form from the
 * member's database row. On submit it checks the old password, builds one UPDATE statement from
 * every field, and renews the login cookie if the password changed. Page_Load must run first
 * because it sets lang and theMember, which InitEdit and btPost_Onclick both read. Both queries
 * share myCommand, myReader and ConnOpen from BasePage.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.OleDb;
using Talradex.Member;

namespace Article {
	public class MemberModify : BasePage {
		public TextBox name;
		public TextBox password;
		public TextBox oldpass;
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
		public PlaceHolder phForm;
		public Label myLabel;
		public Member theMember;
		public Button btPost;

		/// <summary>
		/// Loads the language table and base setup first. A visitor who is not logged in gets a
		/// message and a disabled button, and the handler returns early.
		/// </summary>
		public void Page_Load(Object sender, EventArgs E) {
			lang = GetLanguage("membermodify.aspx");
			InitPage();
			InitConst();
			InitStyle();

			theMember = NewMember();
			if (!theMember.Loged) {
				myLabel.Text = lang["not_login"].ToString();
				btPost.Enabled = false;
				return;
			}

			// The job and edu lists are filled only on the first request, and InitEdit runs after
			// them so that the stored job and edu values can be matched against the items.
			if (!Page.IsPostBack) {
				// Each comma-separated language entry becomes an item whose text and value are the
				// same string, so the stored text can be matched by value later.
				foreach (string type in lang["job_types"].ToString().Split(',')) {
					ListItem li = new ListItem(type, type);
					job.Items.Add(li);
				}
				foreach (string type in lang["credential_types"].ToString().Split(',')) {
					ListItem li = new ListItem(type, type);
					edu.Items.Add(li);
				}
				btPost.Text = lang["submit_text"].ToString();
				InitEdit();
			}
		}
		/// <summary>
		/// Reads only the current member's row. Name and email come from theMember, so if no row is
		/// found the other fields stay empty.
		/// </summary>
		private void InitEdit() {
			name.Text = theMember.Name;
			// Stored text is HTML-decoded for display because SqlEncode HTML-encodes it when it is
			// saved.
			email.Text = Server.HtmlDecode(theMember.Email);
			myCommand.CommandText = "select * from member where id=" + theMember.ID;
			ConnOpen();
			myReader = myCommand.ExecuteReader();
			if (myReader.Read()) {
				question.Text = Server.HtmlDecode(myReader["question"].ToString());
				qq.Text = Server.HtmlDecode(myReader["qq"].ToString());
				icq.Text = Server.HtmlDecode(myReader["icq"].ToString());
				msn.Text = Server.HtmlDecode(myReader["msn"].ToString());
				// A false male value selects the second radio item, while true leaves the default
				// selection.
				if (!(bool) myReader["male"]) male.SelectedIndex = 1;
				if (!Convert.IsDBNull(myReader["birthday"])) {
					birthYear.Text = ((DateTime) myReader["birthday"]).Year.ToString();
					// Month and Day are used directly as list indexes, so month 3 selects the
					// fourth item of birthMonth.
					birthMonth.SelectedIndex = ((DateTime) myReader["birthday"]).Month;
					birthDay.SelectedIndex = ((DateTime) myReader["birthday"]).Day;
				}
				// A linear search selects the item whose value equals the stored text. An
				// unmatched or null value leaves the selection unchanged.
				for (int i = 0; i < bloodtype.Items.Count; i++)
					if (bloodtype.Items[i].Value == myReader["bloodtype"].ToString()) {
						bloodtype.SelectedIndex = i;
						break;
					}
				realname.Text = Server.HtmlDecode(myReader["realname"].ToString());
				country.Text = Server.HtmlDecode(myReader["country"].ToString());
				province.Text = Server.HtmlDecode(myReader["province"].ToString());
				city.Text = Server.HtmlDecode(myReader["city"].ToString());
				phone.Text = Server.HtmlDecode(myReader["phone"].ToString());
				address.Text = Server.HtmlDecode(myReader["address"].ToString());
				postcode.Text = Server.HtmlDecode(myReader["postcode"].ToString());
				for (int i = 0; i < job.Items.Count; i++)
					if (job.Items[i].Value == myReader["job"].ToString()) {
						job.SelectedIndex = i;
						break;
					}
				for (int i = 0; i < edu.Items.Count; i++)
					if (edu.Items[i].Value == myReader["edu"].ToString()) {
						edu.SelectedIndex = i;
						break;
					}
				school.Text = Server.HtmlDecode(myReader["school"].ToString());
			}
			myReader.Close();
		}
		public void btPost_Onclick(Object sender, EventArgs E) {
			if (!Page.IsValid) return;

			// The old password is verified by hashing it and looking for a row with that hash and
			// this member's id. If no row is found, nothing is updated.
			string oldpassHash = FormsAuthentication.HashPasswordForStoringInConfigFile(oldpass.Text, "MD5");
			// An empty new password stays "" and later means the password column is left out of
			// the update.
			string passHash = password.Text;
			if (passHash != "") 
				passHash = FormsAuthentication.HashPasswordForStoringInConfigFile(passHash, "MD5");

			myCommand.CommandText = "select * from member where password='" + oldpassHash + "' and id="+theMember.ID;
			ConnOpen();
			myReader = myCommand.ExecuteReader();
			if (!myReader.Read()) {
				myReader.Close();
				myLabel.Text = lang["wrong_password"].ToString();
				return;
			}
			myReader.Close();

			// Every clause ends with a comma except school's, which closes the SET list before
			// WHERE. Question and answer are written only when filled in, so leaving them blank
			// keeps the stored values. Other empty fields are set to null.
			string cmd = "update member set email=";
			cmd += "'" + SqlEncode(email.Text) + "',";
			if (passHash != "") cmd = cmd + "[password]='" + passHash + "', ";
			if (question.Text != "")
				cmd = cmd + "question='" + SqlEncode(question.Text) + "',";
			if (answer.Text != "")
				cmd = cmd + "answer='" + FormsAuthentication.HashPasswordForStoringInConfigFile(answer.Text, "MD5") + "',";
			if (qq.Text == "") cmd += "qq=null,";
			else cmd = cmd + "qq='" + SqlEncode(qq.Text) + "',";
			if (icq.Text =="") cmd += "icq=null,";
			else cmd = cmd + "icq='" + SqlEncode(icq.Text) + "',";
			if (msn.Text == "") cmd += "msn=null,";
			else cmd = cmd + "msn='" + SqlEncode(msn.Text) + "',";
			cmd = cmd + "male=" + male.SelectedItem.Value + ",";
			try {
				// A non-numeric year or an impossible date such as 31 February throws, and the
				// catch stores a null birthday instead.
				DateTime dt = new DateTime(int.Parse(birthYear.Text),
					int.Parse(birthMonth.SelectedItem.Value),
					int.Parse(birthDay.SelectedItem.Value));
				cmd = cmd + "birthday='" + dt + "',";
			} catch {
				cmd += "birthday=null,";
			}
			if (bloodtype.SelectedItem.Value == "") cmd += "bloodtype=null,";
			else cmd = cmd + "bloodtype='" + bloodtype.SelectedItem.Value.Replace("'", "''") + "',";
			if (realname.Text == "") cmd += "realname=null,";
			else cmd = cmd + "realname='" + SqlEncode(realname.Text) + "',";
			if (country.Text == "") cmd += "country=null,";
			else cmd = cmd + "country='" + SqlEncode(country.Text) + "',";
			if (province.Text == "") cmd += "province=null,";
			else cmd = cmd + "province='" + SqlEncode(province.Text) + "',";
			if (city.Text == "") cmd += "city=null,";
			else cmd = cmd + "city='" + SqlEncode(city.Text) + "',";
			if (phone.Text == "") cmd += "phone=null,";
			else cmd = cmd + "phone='" + SqlEncode(phone.Text) + "',";
			if (address.Text == "") cmd += "address=null,";
			else cmd = cmd + "address='" + SqlEncode(address.Text) + "',";
			if (postcode.Text == "") cmd += "postcode=null,";
			else cmd = cmd + "postcode='" + SqlEncode(postcode.Text) + "',";
			if (job.SelectedItem.Value == "") cmd += "job=null,";
			else cmd = cmd + "job='" + job.SelectedItem.Value.Replace("'", "''") + "',";
			if (edu.SelectedItem.Value == "") cmd += "edu=null,";
			else cmd = cmd + "edu='" + edu.SelectedItem.Value.Replace("'", "''") + "',";
			if (school.Text == "") cmd += "school=null ";
			else cmd = cmd + "school='" + SqlEncode(school.Text) + "' ";
			cmd = cmd + " where id=" + theMember.ID;
			myCommand.CommandText = cmd;
			ConnOpen();
			myCommand.ExecuteNonQuery();

			// After a password change, memberpass is replaced with the new hash so the member
			// stays logged in. If no cookie exists, a new one is made that carries the name.
			if (passHash != "") {
				HttpCookie cookie = Request.Cookies["newsMember"];
				if (cookie == null) {
					cookie = new HttpCookie("newsMember");
					cookie["membername"] = name.Text;
				}
				cookie["memberpass"] = passHash;
				cookie.Path = Request.ApplicationPath;
				cookie.HttpOnly = true;
				Response.Cookies.Add(cookie);
			}

			myLabel.Text = lang["modify_success"].ToString();
			// Hides the form after a successful update, leaving only the message.
			phForm.Visible = false;
		}
		/// <summary>
		/// Doubles single quotes, then HTML-encodes the result. For example, a&lt;b is stored as
		/// a&amp;lt;b, which InitEdit decodes back to a&lt;b.
		/// </summary>
		protected string SqlEncode(string s) {
			// Protection against SQL-injection
			s = s.Replace("'", "''");
			s = Server.HtmlEncode(s);
			return s;
		}
	}
}

/*
 * Lets an admin of class 1 or 2 change their username, password and email. Page_Load fills the
 * form from the current user on first load. Submit_OnClick checks that a new name is unused,
 * confirms the old password by matching its MD5 hash against the stored row, updates that row, and
 * reissues the admin cookie with the new name and hash.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Article.Admin {
	public class Change : BasePage {
		public TextBox Username, Email, Password, oldPassword;
		public HtmlInputHidden oldUsername;
		public Label myLabel;

		public void Page_Load(Object sender, EventArgs E) {
			// Any other class hides the whole page; class 2 users can change email and password
			// but not their name.
			if (user.Class==1 || user.Class==2) {
				if (!Page.IsPostBack) {
					Username.Text=user.Username;
					// The hidden field keeps the name the row is stored under, so the row can
					// still be found on submit after a rename.
					oldUsername.Value=user.Username;
					Email.Text=user.Email;
				}
				if (user.Class==2) Username.ReadOnly=true;
			}
			else Page.Visible=false;

		}

		public void Submit_OnClick(Object sender, EventArgs E) {
			if (Page.IsPostBack) if (Page.IsValid) {
				DataSet myDataSet;
				string oldpsw=FormsAuthentication.HashPasswordForStoringInConfigFile(oldPassword.Text, "MD5");
				string newpsw;
				// A blank new password keeps the old hash, so the update writes back the same
				// value.
				if (Password.Text=="") newpsw=oldpsw;
				else newpsw=FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Text, "MD5");
				string Email_C=Email.Text.Replace("'", "");
				string oldUsername_C=oldUsername.Value.Replace("'", "");
				string Username_C=Username.Text.Replace("'", "");

				// Only a rename needs the uniqueness count; a nonzero count returns before the old
				// password is checked.
				if (oldUsername.Value!=Username.Text) {
					myCommand.CommandText="select count(*) from admin where username=?";
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@username", Username.Text);
					myDataSet=new DataSet();
					myAdapter.Fill(myDataSet, "admin");
					if ((int)myDataSet.Tables[0].Rows[0][0]>0) {
						myLabel.Text="用户名 "+Username.Text+" 已经有人使用！";
						return;
					}
				}

				myAdapter.SelectCommand.CommandText="select * from admin where password=? and username=?";
				myAdapter.SelectCommand.Parameters.Clear();
				myAdapter.SelectCommand.Parameters.AddWithValue("@password", oldpsw);
				myAdapter.SelectCommand.Parameters.AddWithValue("@username", oldUsername_C);
				myDataSet=new DataSet();
				myAdapter.Fill(myDataSet, "admin");

				if (myDataSet.Tables["admin"].Rows.Count==0) myLabel.Text="旧密码错误";
				else {
					String sql;
					myCommand.Parameters.Clear();
					// The ? placeholders are matched by position, so parameters are added in the
					// order their placeholders appear; an empty email writes null and adds no
					// parameter.
					sql="update admin set username=? ";
					myCommand.Parameters.AddWithValue("@username", Username_C);
					sql+=",[password]=? ";
					myCommand.Parameters.AddWithValue("@password", newpsw);
					if (Email_C=="") sql+=",email=null ";
					else {
						sql+=",email=? ";
						myCommand.Parameters.AddWithValue("@email", Email_C);
					}

					sql+=" where username=? ";
					myCommand.Parameters.AddWithValue("@oldusername", oldUsername_C);

					myCommand.CommandText=sql;
					myCommand.ExecuteNonQuery();
					// The cookie is rebuilt with the new name and hash and expires one hour from
					// now.
					HttpCookie adminCookie=new HttpCookie("news_admin");
					adminCookie.Expires=DateTime.Now.AddHours(1);
					adminCookie.Path=Request.ApplicationPath;
					adminCookie.HttpOnly=true;
					adminCookie["username"]=Username_C;
					adminCookie["password"]=newpsw;
					Response.Cookies.Add(adminCookie);
					myLabel.Text="修改成功";
				}
			}
		}
	}
}

/*
 * Creates a new admin account from a web form. Page_Load hides the page from any user whose class
 * isn't 1. On a valid postback, Submit_OnClick checks the admin table for the username, inserts a
 * row with the MD5-hashed password, the chosen flag, remarks and email, then reads the new
 * identity to offer a permissions link. It uses myCommand, myAdapter, myReader and user from
 * BasePage.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;

namespace Article.Admin
{
    public class UserAdd : BasePage
    {
        public System.Web.UI.WebControls.Label myLabel;
        public System.Web.UI.HtmlControls.HtmlForm MyForm;
        public System.Web.UI.WebControls.TextBox Username;
        public System.Web.UI.WebControls.TextBox Email;
        public System.Web.UI.WebControls.TextBox Password;
        public System.Web.UI.WebControls.TextBox Password1;
        public System.Web.UI.WebControls.TextBox Remarks;
        public System.Web.UI.WebControls.DropDownList UserClass;

        public void Page_Load(object sender, EventArgs E) {
            // Other users get an invisible page, not a redirect.
            if(user.Class != 1) this.Page.Visible = false;
        }

        public void Submit_OnClick(object sender, EventArgs E) {
            myLabel.Visible = true;
            myLabel.Style["text-align"] = "center";
            if(this.Page.IsPostBack && this.Page.IsValid) {
                string sCommand,pwd,email;
                int id = 0;
                int flag;
                System.Data.DataSet ds = new System.Data.DataSet();
                pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Text, "MD5");
                // Single quotes are stripped from each text value before it goes into the SQL
                // string.
                email = Email.Text.Replace("'","");
                sCommand = "select count(*) from admin where username='" + Username.Text.Replace("'","") + "'";
                myCommand.CommandText = sCommand;
                myAdapter.Fill(ds);
                // Any count above zero stops the add and shows the name as taken.
                if((int)ds.Tables[0].Rows[0][0] > 0) {
                    myLabel.Text = "<br>用户名 "+ Username.Text + " 已经有人使用";
                    return;
                }
                // If the selected value isn't an integer, flag stays 0 and is stored.
                int.TryParse(UserClass.SelectedItem.Value, out flag);
                sCommand = "insert into admin (username,[password],flag,remarks,email) values(";
                sCommand+= "'" + Username.Text.Replace("'","") + "' ";
                sCommand+= ",'" + pwd + "' ";
                sCommand+= "," + flag + " ";
                // Empty remarks or email are stored as SQL null, not as empty strings.
                if(Remarks.Text == "") sCommand+= ",null"; else sCommand+= ",'" + Remarks.Text.Replace("'","") + "' ";
                if(email == "") sCommand+= ",null)"; else sCommand+= ",'" + email + "')";
                myCommand.CommandText = sCommand;

                try {
                    myCommand.ExecuteNonQuery();
                    // If no identity row is read, id stays 0 and the permissions link is left out.
                    myCommand.CommandText = "select @@IDENTITY";
                    myReader = myCommand.ExecuteReader();
                    if(myReader.Read()) id = (int)myReader[0];
                    myLabel.Text = "添加用户 "+ Username.Text + " 成功!";
                    if(id > 0)
                        myLabel.Text += "<br><a href='admin_popedom.aspx?id=" + id + "'>请点击这里设置该用户权限</a>";
                } catch(Exception ex) {
                    // A failure in the insert or the identity read shows the exception message
                    // instead.
                    myLabel.Text = "发生错误<br>原因:" + ex.Message;
                }
            }
        }
    }
}

/*
 * Runs an admin sign-in form that is guarded by a one-time numeric code kept in session. Page_Load
 * loads the language strings and, on first display, issues a five-digit code. Submit_OnClick
 * checks the typed code, then looks up the admin row by username and the MD5 hash of the password.
 * A wrong code or a failed lookup replaces the session code, so each new attempt needs a new code.
 * On success it writes a one-hour cookie and redirects to the main admin page.
 */
namespace Article.Admin
{
	using System;
	using System.IO;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Data.SqlClient;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web.Security;
	using Talradex.Consts;
	using WbControls;


	public class Login : Article.BasePage
	{
    public System.Web.UI.WebControls.Label Label1;
		public System.Web.UI.WebControls.TextBox Username;
		public System.Web.UI.WebControls.TextBox Password;
		public System.Web.UI.WebControls.TextBox VerifyCode;
		public WbControls.ClientDateControl clientDate;
		public System.Web.UI.WebControls.Button Submit;

		public void Page_Load(Object sender,EventArgs e)
    {
      myConst = new Talradex.Consts.MyConst(MapPath(""));
      lang = GetLanguage("admin_login.aspx");
      if(!Page.IsPostBack)
      {
        Session["verifycode"] = RndString(5);
        Submit.Text = lang["submit_text"].ToString();
      }
    }
    
    public void Submit_OnClick(Object sender, System.EventArgs E)
    {
      if(Page.IsPostBack && Page.IsValid)
      {
        string verifycode = (string)Session["verifycode"];
        // A missing or empty session code means the session has ended, so the label links back to
        // this page, which issues a fresh code.
        if(verifycode==null || verifycode=="")
        {
          Label1.Text = "<a href=?>"+lang["login_timeout"]+"</a>";
          VerifyCode.Text="";
        }
        else if(verifycode != VerifyCode.Text) 
        {
          Label1.Text = lang["login_wrong_code"].ToString();
          VerifyCode.Text = "";
          Session["verifycode"] = RndString(5);
        }
        else
        {

          string cmdText;
          
          string password = FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Text, "MD5");
          cmdText = "select username,password from admin "+
                "where username='"+Username.Text.Replace("'", "''")+"' and password='"+password+"'";
			    myCommand.CommandText = cmdText;
			    DataSet ds = new DataSet();
			    myAdapter.Fill(ds,"admin");

          if(ds.Tables["admin"].Rows.Count == 0)
          {
            Label1.Text = lang["login_fail"].ToString();
            VerifyCode.Text = ""; 
            Session["verifycode"] = RndString(5);
          }
          else if(Username.Text != ds.Tables["admin"].Rows[0][0].ToString()
          || password != ds.Tables["admin"].Rows[0][1].ToString())
          {
            Label1.Text = lang["login_fail"].ToString();
            VerifyCode.Text = ""; 
            Session["verifycode"] = RndString(5);
          }
          else
          {
            DateTime dt = clientDate.Value;
            HttpCookie idCookie = new HttpCookie("news_admin");
            // The expiry is one hour after the date reported by clientDate, not after server time.
            idCookie.Expires = dt.AddHours(1);

            idCookie.Path = Request.ApplicationPath;
            idCookie.HttpOnly = true;
            idCookie["username"] = Username.Text;
            idCookie["password"] = password;
            Response.Cookies.Add(idCookie);
            Response.Redirect("admin_main.htm");
          }
        }
      }
    }
    
    private string RndString(int len)
    {
      string str = "";
      using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
      {
        byte[] buf = new byte[1];
        for (int i=0; i< len; i++)
        {
          // Bytes 252 to 255 are drawn again because 252 is a multiple of 9, so byte % 9 gives
          // each digit 0 to 8 equally often; for example, byte 100 gives 1.
          do { rnd.GetBytes(buf); } while (buf[0] >= 252);
          str += buf[0] % 9;
        }
      }
  	  return str;
    }
	}
}

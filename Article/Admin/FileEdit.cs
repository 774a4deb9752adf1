/*
 * Lets a user whose Class is 1 view and overwrite a server file named by the "file" query string.
 * Page_Load checks the user, the file's existence and the path, then on first load fills Body
 * through ReadFile. Submit_OnClick writes Body back through WriteFile. Both methods use the
 * charset from myConst and the file field, which Page_Load sets first.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Talradex.Consts;
using Talradex.Users;



namespace Article.Admin
{
public class FileEdit : BasePage
{

	public System.Web.UI.WebControls.Label myLabel;
	public System.Web.UI.WebControls.TextBox Body;
	public System.Web.UI.WebControls.Literal literalTitle;
	public System.Web.UI.WebControls.Button Submit;

	string file;
	
	private void Page_Load(object sender, System.EventArgs e)
	{
		lang = GetLanguage("admin_fileedit.aspx");
		myConst = new MyConst(MapPath(""));
		
		file = Request.QueryString["file"];
		
		   Users myUser = NewUser();
		   // Any other user class hides the whole page instead of showing a message.
		   if(myUser.Class != 1)
		   {
		   	Page.Visible = false;
		   }
		   else if(!File.Exists(Server.MapPath(file)))
		   {
		   	myLabel.Text = lang["file_not_exist"].ToString();
		   	Submit.Enabled = false;
		   }
		   else if(file.IndexOf("./")>-1 || file.IndexOf(".\\")>-1)
		   {
		   	myLabel.Text = lang["wrong_parameter"].ToString();
		   	Submit.Enabled = false;
		   }
		   else if(!Page.IsPostBack)
		   {
		   	literalTitle.Text = lang["edit_file"] + file;
	             Body.Text = ReadFile(file);
	        }
	}
	public void Submit_OnClick(object sender, System.EventArgs e)
	{
		WriteFile(file,Body.Text);
		myLabel.Text = lang["modify_success"].ToString();
	}
	public string ReadFile(string path)
	{
		if(path=="") return "";
		string mycharset = myConst.Charset;
		path = Server.MapPath(path);
		if(!File.Exists(path)) return "";
		string result;
		StreamReader sr=new StreamReader(path,Encoding.GetEncoding(mycharset));
		result=sr.ReadToEnd();
		sr.Close();
		return result;
	
	}
	public void WriteFile(string path,string txt)
	{
		if(path=="") return;
		string mycharset = myConst.Charset;
		path = Server.MapPath(path);
		// Passing false overwrites the file instead of appending to it.
		StreamWriter sw=new StreamWriter(path,false,Encoding.GetEncoding(mycharset));
		sw.Write(txt);
		sw.Close();
	}
}



}

/*
 * Handles a posted member login. Page_Load prepares language, constants and styles through the
 * base page, then calls CheckMember. CheckMember hashes the posted password with MD5, compares it
 * with the member row's stored password, and on a match writes a "newsMember" cookie. On success
 * the page shows LoginPass and sends the browser to the posted referer after three seconds;
 * otherwise it shows LoginError and goes back in history.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Article
{
	public class Login:BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.WebControls.PlaceHolder LoginPass;
		public System.Web.UI.WebControls.PlaceHolder LoginError;
		public System.Web.UI.WebControls.HyperLink Referer;
		
		public void Page_Load(Object sender,EventArgs E)
		{
			lang=GetLanguage("login.aspx");
			InitPage();
			InitConst();
			InitStyle();
			string myReferer;
			// When the form has no referer, both the back link and the timed redirect go to
			// default.aspx.
			if(Request.Form["referer"]!=null)myReferer=Request.Form["referer"];
			else myReferer="default.aspx";
			Referer.Text=lang["back_text"].ToString();
			if(CheckMember())
			{
				LoginPass.Visible=true;
				Referer.NavigateUrl=myReferer;
				Response.Write ("<script>window.setTimeout(\"self.location='"+HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(myReferer))+"'\",3000)</script>");
			}
			else
			{
				LoginError.Visible=true;
				Response.Write ("<script>window.setTimeout(\"history.back()\",3000)</script>");
			}
		}
		private bool CheckMember()
		{
			string name="";
			string password="";
			string clientdate="";
			if(Request.Form["memberName"]!=null)name=Request.Form["memberName"];
			if(Request.Form["memberPass"]!=null)password=Request.Form["memberPass"];
			if(Request.Form["clientdate"]!=null)clientdate=Request.Form["clientdate"];
			// An empty name or password fails before any database query.
			if(name==""||password=="")return false;
			else
			{
				password=FormsAuthentication.HashPasswordForStoringInConfigFile(password,"MD5");

				// Single quotes are stripped from the name before it is put into the SQL text, and
				// the cookie stores this stripped name.
				name=name.Replace("'","");
				myCommand.CommandText="select password from member where name='"+name+"'";
				ConnOpen();
				myReader=myCommand.ExecuteReader();
				// A missing member row and a password mismatch both close the reader and return
				// false.
				if(myReader.Read())
					if((string)myReader["password"]==password)
					{
						myReader.Close();
						//set cookies
						String [] datePart;
						DateTime t;
						// The client date must be six comma-separated integers, and one is added
						// to the month part, so a month of 0 becomes month 1. Any other count
						// falls back to server time.
						datePart=clientdate.Split(',');
						if(datePart.Length==6)
							t=new DateTime(int.Parse(datePart[0]),int.Parse(datePart[1])+1,int.Parse(datePart[2]),int.Parse(datePart[3]),int.Parse(datePart[4]),int.Parse(datePart[5]));
						else t=DateTime.Now;
						HttpCookie newsMember=new HttpCookie("newsMember");
						newsMember["membername"]=name;
						// The cookie holds the MD5 hash, the same form as the stored password.
						newsMember["memberpass"]=password;
						newsMember.Path=Request.ApplicationPath;
						newsMember.HttpOnly=true;
						// Any other keepLogin value leaves Expires unset, so the browser keeps the
						// cookie only for the session.
						switch(Request.Form["keepLogin"]){
							case "day":
							{
								newsMember.Expires=t.AddDays(1);
								break;
							}
							case "week":
							{
								newsMember.Expires=t.AddDays(7);
								break;
							}
							case "month":
							{
								newsMember.Expires=t.AddMonths(1);
								break;
							}
							case "year":
							{
								newsMember.Expires=t.AddYears(1);
								break;
							}

						}
						Response.Cookies.Add(newsMember);
						return true;
					}
					else{myReader.Close();return false;}
				else{myReader.Close();return false;}
			}
		}
	}
}

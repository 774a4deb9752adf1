/*
 * Admin pages derive from this page class. At init it writes an HTML comment banner into the
 * response. It can build a Users object from the username and password cookies, and it can drop
 * three cached entries.
 */
namespace Article.Admin
{
	using System;
	using System.Web.UI;
	using System.Web;
	using Talradex.Users;
	using Talradex.Consts;

	public class BasePage : Page
	{
		public void Page_Init(object sender, EventArgs e)
		{
			Response.Write("<!----------------------------------------------\n\n");
			Response.Write("          Powered by News.net (动网新闻.net)\n");
			Response.Write("          http://www.news-portal.example/\n\n");
			Response.Write("-------------------------------------------------->");
		}

		protected Users NewUser()
		{
			string username;
			string password;
			HttpCookie read_username = Request.Cookies["username"];
			HttpCookie read_password = Request.Cookies["password"];
			// A missing cookie is passed on as an empty string rather than null.
			if (read_username == null)
				username = "";
			else
				username = read_username.Value;

			if (read_password == null)
				password = "";
			else
				password = read_password.Value;
			Users CurrentUser = new Users(username, password, myConst.ConnString);
			return CurrentUser;
		}

		protected void ClearCache()
		{
			// These keys are removed so the next read reloads them.
			Cache.Remove(CacheName.Class);
			Cache.Remove(CacheName.Nclass);
			Cache.Remove(CacheName.SearchBar);
		}
	}
}

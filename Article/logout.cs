namespace Article {
    using System;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
 
    /// <summary>
    /// Logs a member out by overwriting the "newsMember" cookie with an expired, empty one, then
    /// sends the browser to the home page.
    /// </summary>
    public class Logout
    :
        BasePage
    {
        public void Page_Load(Object sender, EventArgs E) {
            HttpCookie cookie = new HttpCookie("newsMember", null);
            // A past expiry date makes the browser delete the cookie.
            cookie.Expires = System.DateTime.Now.AddDays(-1);
            // The browser replaces a cookie only when name and path match, so this must match the
            // path the login cookie used.
            cookie.Path = base.Request.ApplicationPath;
            base.Response.Cookies.Add(cookie);
            base.Response.Redirect("default.aspx");
        }
    }
}

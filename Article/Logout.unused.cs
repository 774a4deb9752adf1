/*
 * Logs a member out by replacing the MemberName and MemberPass cookies with empty values, then
 * redirecting to the default page.
 */
using System;
using System.Web;

namespace Article
{
 public  class Logout:BasePage
 {
  public void Page_Load(object sender, EventArgs E)
  {
   HttpCookie MemberName = new HttpCookie("MemberName", null);
   HttpCookie MemberPass = new HttpCookie("MemberPass", null);
   
   // Response cookies with the same names overwrite the browser's stored ones.
   this.Response.Cookies.Add( MemberName );
   this.Response.Cookies.Add( MemberPass );

         this.Response.Redirect("default.aspx");

  }
 }
}

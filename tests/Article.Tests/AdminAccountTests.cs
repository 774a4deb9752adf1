/*
 * Drives the admin pages of the running site through Browser sessions from the shared SiteFixture.
 * Each test checks the returned HTML and, through Scalar and Execute, the database rows behind it.
 * The tests cover a rejected verify code, the verify image, what the frame pages show to a super
 * admin and to others, a password change, adding and deleting an admin, the two rights pages, and
 * group editing. All tests share one site and one database, so each test uses its own user and
 * group names.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace Article.Tests
{
	/// <summary>
	/// Joining the "site" xUnit collection gives every test class the same SiteFixture instance and
	/// keeps them from running in parallel.
	/// </summary>
	[Collection("site")]
	public class AdminAccountTests
	{
		private readonly SiteFixture site;

		public AdminAccountTests(SiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void LoginRefusesAWrongVerifyCode()
		{
			Browser b = site.NewBrowser();
			string page = b.Get("admin_login.aspx");
			// The page must point at Verifyimg.aspx before the wrong code "x" is posted with
			// otherwise valid credentials.
			Assert.Contains("src=\"Verifyimg.aspx\"", page);
			string answer = Browser.Body(b.PostBack("admin_login.aspx", page, new Dictionary<string, string> {
				{ "Username", "admin" }, { "Password", "admin" }, { "VerifyCode", "x" }, { "clientDate", "" }, { "Submit", "登录" } }));
			Assert.Contains("验证码错误", answer);
			// A refused login must not set the news_admin cookie for the site.
			Assert.DoesNotContain("news_admin", b.Cookies.GetCookieHeader(new Uri(site.BaseUrl)));
		}

		[Fact]
		public void VerifyImgIsAPicture()
		{
			Browser b = site.NewBrowser();
			b.Get("admin_login.aspx");
			HttpResponseMessage r = b.GetResponse("Verifyimg.aspx");
			Assert.Equal("image/gif", r.Content.Headers.ContentType.MediaType);
			// The first four bytes must be "GIF8", the signature shared by GIF87a and GIF89a.
			Assert.Equal("GIF8", System.Text.Encoding.ASCII.GetString(r.Content.ReadAsByteArrayAsync().Result, 0, 4));
		}

		[Fact]
		public void FramesAnswerASuperAdminAndNobodyElse()
		{
			Browser b = site.Admin();
			Assert.Contains("admin_left.aspx", b.Get("admin_main.htm"));
			Assert.Contains("href=\"admin_user.aspx\"", b.Get("admin_left.aspx"));
			Assert.Contains("后台管理", b.Get("admin_top.aspx"));
			Assert.Contains("欢迎 admin", b.Get("admin_main.aspx"));
			// A browser that never logged in and one that logged in with a wrong password must
			// both be shown neither the user menu nor the welcome line.
			Browser nobody = site.NewBrowser();
			Assert.DoesNotContain("admin_user.aspx", nobody.Get("admin_left.aspx"));
			Assert.DoesNotContain("欢迎", nobody.Get("admin_main.aspx"));
			Assert.DoesNotContain("欢迎", site.Admin("admin", "wrong").Get("admin_main.aspx"));
		}

		[Fact]
		public void ChangingThePasswordKeepsTheAdminLoggedIn()
		{
			Browser b = site.AddAdmin("editor1", "old", 2, null);
			string page = b.Get("admin_change.aspx");
			string done = Browser.Body(b.PostBack("admin_change.aspx", page, new Dictionary<string, string> {
				{ "Username", "editor1" }, { "Email", "e1@example.com" }, { "Password", "new" }, { "oldPassword", "old" }, { "Submit", "修改" } }));
			Assert.Contains("修改成功", done);
			// The stored password column must hold exactly this 32-digit hex string after the
			// change.
			Assert.Equal("228FA75C7D0BAD41E8456F9821E280C6", site.Scalar("select password from admin where username='editor1'"));
			Assert.Contains("欢迎 editor1", b.Get("admin_main.aspx"));
			// The cookie still held after the change must carry the HttpOnly flag.
			Assert.True(b.Cookies.GetCookies(new Uri(site.BaseUrl))["news_admin"].HttpOnly);
		}

		[Fact]
		public void AddAndDeleteAnAdmin()
		{
			Browser b = site.Admin();
			string page = b.Get("admin_userAdd.aspx");
			string done = Browser.Body(b.PostBack("admin_userAdd.aspx", page, new Dictionary<string, string> {
				{ "Username", "clerk1" }, { "Password", "pc" }, { "Password1", "pc" }, { "UserClass", "3" }, { "Email", "" }, { "Remarks", "" }, { "Submit", "添加" } }));
			Assert.Contains("添加用户 clerk1 成功", done);
			Assert.Contains("admin_popedom.aspx?id=", done);
			Assert.Equal(3L, Convert.ToInt64(site.Scalar("select flag from admin where username='clerk1'")));
			// A second add whose name differs only in case must be refused as already in use.
			Assert.Contains("已经有人使用", Browser.Body(b.PostBack("admin_userAdd.aspx", page, new Dictionary<string, string> {
				{ "Username", "CLERK1" }, { "Password", "pc" }, { "Password1", "pc" }, { "UserClass", "3" }, { "Submit", "添加" } })));
			Assert.Contains("欢迎 clerk1", site.Admin("clerk1", "pc").Get("admin_main.aspx"));

			string list = b.Get("admin_user.aspx");
			Assert.Contains("clerk1", list);
			// Clicks "删除" (delete) in the list row that shows clerk1, then checks the row is gone
			// from the table and from the list.
			Browser.Body(b.Click("admin_user.aspx", list, "clerk1", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from admin where username='clerk1'"));
			Assert.DoesNotContain("clerk1", b.Get("admin_user.aspx"));
		}

		[Fact]
		public void RightsSetOnPopedomAreGranted()
		{
			Browser clerk = site.AddAdmin("clerk2", "p2", 3, null);
			// Before any rights are granted, this admin's menu has no add-news link.
			Assert.DoesNotContain("admin_articleAdd.aspx", clerk.Get("admin_left.aspx"));
			long id = (long)site.Scalar("select id from admin where username='clerk2'");
			Browser b = site.Admin();
			// Quotes are stripped so the match holds however the checkbox attributes are quoted.
			Assert.Contains("name=popedom value=addnews", b.Get("admin_popedom.aspx?id=" + id).Replace("'", "").Replace("\"", ""));
			// Posts straight to the page without a form round trip: popedom is a comma list of
			// rights and classids is the class list.
			Browser.Body(b.Post("admin_popedom.aspx", new Dictionary<string, string> { { "id", id.ToString() }, { "popedom", "addnews,remarks" }, { "classids", "1" } }));
			Assert.Equal("addnews,remarks", site.Scalar("select popedom from admin where id=" + id));
			string menu = clerk.Get("admin_left.aspx");
			Assert.Contains("admin_articleAdd.aspx", menu);
			Assert.Contains("admin_remark.aspx", menu);
		}

		[Fact]
		public void RightsSetOnPowerAreTheOnesUsersReads()
		{
			site.AddAdmin("clerk3", "p3", 3, null);
			long id = (long)site.Scalar("select id from admin where username='clerk3'");
			Browser b = site.Admin();
			// The rights page must offer the remarks checkbox for a real id, and must report
			// "该管理员不存在" (admin does not exist) for an unknown id.
			Assert.Contains("value='remarks'", b.Get("admin_power.aspx?id=" + id));
			Assert.Contains("该管理员不存在", b.Get("admin_power.aspx?id=99999"));
			Assert.Contains("权限设置成功", Browser.Body(b.Post("admin_power.aspx", new Dictionary<string, string> { { "id", id.ToString() }, { "power", "remarks" }, { "classids", "2" } })));
			// A fresh login as clerk3 must see the right set here, in its menu.
			Assert.Contains("admin_remark.aspx", site.Admin("clerk3", "p3").Get("admin_left.aspx"));
		}

		[Fact]
		public void AddRenameAndDeleteAGroup()
		{
			Browser b = site.Admin();
			string page = b.Get("admin_groupAdd.aspx");
			Browser.Body(b.PostBack("admin_groupAdd.aspx", page, new Dictionary<string, string> { { "Groupname", "贵宾组" }, { "Remarks", "贵宾" }, { "Submit", "添加" } }));
			Assert.Equal(1L, site.Scalar("select count(*) from groups where name='贵宾组'"));

			string list = b.Get("admin_group.aspx");
			string edit = Browser.Body(b.Click("admin_group.aspx", list, "贵宾组", "修改"));
			// Inputs in the grid's edit row carry a naming-container prefix. The prefix is
			// recovered from the Groupname box so the update can post under the same names.
			System.Text.RegularExpressions.Match box = System.Text.RegularExpressions.Regex.Match(edit, "name=\"([^\"]+Groupname)\"");
			string prefix = box.Groups[1].Value.Replace("Groupname", "");
			Browser.Body(b.Click("admin_group.aspx", edit, "贵宾组", "更新", new Dictionary<string, string> {
				{ prefix + "Groupname", "金卡组" }, { prefix + "Remarks", "金卡" } }));
			Assert.Equal(1L, site.Scalar("select count(*) from groups where name='金卡组' and remarks='金卡'"));

			list = b.Get("admin_group.aspx");
			Browser.Body(b.Click("admin_group.aspx", list, "金卡组", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from groups where name='金卡组'"));
		}
	}
}

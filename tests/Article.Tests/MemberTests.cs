/*
 * Works the member pages through their forms: registration, activation, login and logout, profile
 * change, password recovery, member news submission and mail-a-friend. Each test checks the answer
 * page and the rows in member, member_nc or article_nc through the shared SiteFixture. Register
 * posts the agreement first and builds the registration post on that answer page, so the hidden
 * fields of each step carry into the next. Tests that switch a config flag with SetConfig put it
 * back in a finally block, because config.cs belongs to every class in the "site" collection. Each
 * test registers its own names, so rows one test leaves don't clash with another's.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Article.Tests
{
	/// <summary>
	/// Shares the one running site and database with FrontTests and every other class in the "site"
	/// collection.
	/// </summary>
	[Collection("site")]
	public class MemberTests
	{
		private readonly SiteFixture site;

		public MemberTests(SiteFixture site)
		{
			this.site = site;
		}

		/// <summary>Agrees to the statement and sends the registration form; gives back the answer page.</summary>
		public static string Register(Browser b, string name, string password, string email)
		{
			string page = b.Get("memberreg.aspx");
			// The answer to the agree button is the page the registration fields are posted from;
			// posting them from the first page would skip the agreement step.
			page = Browser.Body(b.PostBack("memberreg.aspx", page, new Dictionary<string, string> { { "btAgree", "同意" } }));
			// The question and answer sent here are the pair
			// LostPasswordSetsANewPasswordThatLogsIn later answers, right and wrong.
			return Browser.Body(b.PostBack("memberreg.aspx", page, new Dictionary<string, string> {
				{ "name", name }, { "password", password }, { "email", email }, { "question", "我的城市" }, { "answer", "上海" },
				{ "male", "1" }, { "birthYear", "1990" }, { "birthMonth", "5" }, { "birthDay", "6" }, { "bloodtype", "A" },
				{ "job", "教师" }, { "edu", "本科" }, { "btReg", "注册" } }));
		}

		public static string Login(Browser b, string name, string password)
		{
			// Posts to login.aspx directly with no page fetched first, so no hidden fields go
			// along; clientdate uses a zero-based month, e.g. month 3, day 5 at 14:07:09 gives
			// year,2,5,14,7,9.
			return Browser.Body(b.Post("login.aspx", new Dictionary<string, string> {
				{ "memberName", name }, { "memberPass", password }, { "keepLogin", "day" }, { "referer", "default.aspx" },
				{ "clientdate", DateTime.Now.ToString("yyyy,") + (DateTime.Now.Month - 1) + DateTime.Now.ToString(",d,H,m,s") } }));
		}

		/// <summary>
		/// The Cookie header this browser would send to the site, which holds every cookie the site
		/// has set on it.
		/// </summary>
		private string Cookie(Browser b)
		{
			return b.Cookies.GetCookieHeader(new Uri(site.BaseUrl));
		}

		[Fact]
		public void RegisterThenLogInAndOut()
		{
			Browser b = site.NewBrowser();
			Assert.Contains("注册成功，请登录", Register(b, "reader1", "pass1", "reader1@example.com"));
			// A wrong password must leave no newsMember cookie behind.
			Assert.Contains("登录失败", Login(b, "reader1", "wrong"));
			Assert.DoesNotContain("newsMember", Cookie(b));
			// The name is typed in upper case yet the login succeeds, and the cookie keeps the
			// name as typed.
			Assert.Contains("登录成功", Login(b, "READER1", "pass1"));
			Assert.Contains("membername=READER1", Cookie(b));
			Assert.True(b.Cookies.GetCookies(new Uri(site.BaseUrl))["newsMember"].HttpOnly);
			// The profile page shows the name as it was registered, in lower case.
			Assert.Contains("value=\"reader1\"", b.Get("membermodify.aspx"));
			// Browser follows no redirects, so the 302 of logout.aspx reaches the test unchanged.
			Assert.Equal(System.Net.HttpStatusCode.Found, b.GetResponse("logout.aspx").StatusCode);
			Assert.DoesNotContain("newsMember", Cookie(b));
			Assert.Contains("您还没有登录", b.Get("membermodify.aspx"));
		}

		[Fact]
		public void RegistrationRefusesATakenNameOrEmailAndShowsTheStopWordsWhenStopped()
		{
			Browser b = site.NewBrowser();
			Assert.Contains("注册成功", Register(b, "reader2", "p", "reader2@example.com"));
			// A second registration differing only in letter case is refused, for the name and
			// then for the email.
			Assert.Contains("该用户名已被注册", Register(site.NewBrowser(), "Reader2", "p", "other2@example.com"));
			Assert.Contains("该邮箱已被注册", Register(site.NewBrowser(), "reader2b", "p", "READER2@example.com"));
			// With registration stopped, the page must show the stop words in myLabel and no agree
			// button.
			site.SetConfig("memberRegStop", "true");
			site.SetConfig("memberRegStopWords", "本站暂停注册");
			try
			{
				string page = site.NewBrowser().Get("memberreg.aspx");
				Assert.Contains("<span id=\"myLabel\">本站暂停注册</span>", page);
				Assert.DoesNotContain("btAgree", page);
			}
			finally { site.SetConfig("memberRegStop", "false"); }
			// Scalar gives count(*) back as a long, hence 0L; reader2b must not exist because its
			// email was refused.
			Assert.Equal(0L, site.Scalar("select count(*) from member where name='reader2b'"));
		}

		[Fact]
		public void RegistrationGoesToMemberOrWaitsForCheckOrActivation()
		{
			try
			{
				// With memberCheck on, the new member waits in member_nc with a null activecode,
				// and it stays null when mail verification is also on, so no code is mailed while
				// the check is on.
				site.SetConfig("memberCheck", "true");
				Assert.Contains("请等待管理员审核", Register(site.NewBrowser(), "waiting1", "p", "waiting1@example.com"));
				Assert.Equal(DBNull.Value, site.Scalar("select activecode from member_nc where name='waiting1'"));
				site.SetConfig("memberRegVerifyMail", "true");
				Assert.Contains("请等待管理员审核", Register(site.NewBrowser(), "waiting2", "p", "waiting2@example.com"));
				Assert.Equal(DBNull.Value, site.Scalar("select activecode from member_nc where name='waiting2'"));
			}
			finally
			{
				site.SetConfig("memberCheck", "false");
				site.SetConfig("memberRegVerifyMail", "false");
			}
			// Neither waiting member reached the member table.
			Assert.Equal(0L, site.Scalar("select count(*) from member where name like 'waiting%'"));
		}

		[Fact]
		public void ActivationRefusesAWrongCodeAndTakesTheMailedOne()
		{
			// The mail count before registering locates the new message: mails + 1 is read as the
			// mail this registration sends.
			int mails = site.Mail.Count;
			site.SetConfig("memberRegVerifyMail", "true");
			try { Assert.Contains("激活码已发到您的邮箱", Register(site.NewBrowser(), "active1", "pa", "active1@example.com")); }
			finally { site.SetConfig("memberRegVerifyMail", "false"); }
			string mail = site.Mail.Message(mails + 1);
			Assert.Contains("active1@example.com", mail);
			// The pattern takes six digits after the label, with a bold tag allowed around them;
			// the stored activecode must equal what was mailed.
			string code = Regex.Match(mail, @"激活码是：<?b?>?(\d{6})").Groups[1].Value;
			Assert.Equal(code, site.Scalar("select activecode from member_nc where name='active1'"));

			Browser b = site.NewBrowser();
			string page = b.Get("memberactive.aspx");
			// A wrong code brings back the form (tbActiveCode) and adds no member row.
			string wrong = Browser.Body(b.PostBack("memberactive.aspx", page, new Dictionary<string, string> {
				{ "tbName", "active1" }, { "tbActiveCode", "000000" }, { "btPost", "激活" } }));
			Assert.Contains("tbActiveCode", wrong);
			Assert.Equal(0L, site.Scalar("select count(*) from member where name='active1'"));
			// The right code is posted from the same first page; on success the row moves from
			// member_nc to member and the member can log in.
			Browser.Body(b.PostBack("memberactive.aspx", page, new Dictionary<string, string> {
				{ "tbName", "active1" }, { "tbActiveCode", code }, { "btPost", "激活" } }));
			Assert.Equal(1L, site.Scalar("select count(*) from member where name='active1'"));
			Assert.Equal(0L, site.Scalar("select count(*) from member_nc where name='active1'"));
			Assert.Contains("登录成功", Login(site.NewBrowser(), "active1", "pa"));
		}

		[Fact]
		public void ModifyChangesTheEmail()
		{
			Browser b = site.NewBrowser();
			Register(b, "modify1", "pm", "modify1@example.com");
			Login(b, "modify1", "pm");
			string page = b.Get("membermodify.aspx");
			Assert.Contains("modify1@example.com", page);
			// The city holds an ampersand so the stored value shows how the profile page encodes
			// it.
			string after = Browser.Body(b.PostBack("membermodify.aspx", page, new Dictionary<string, string> {
				{ "oldpass", "pm" }, { "password", "" }, { "email", "changed1@example.com" }, { "city", "甲 & 乙" }, { "btPost", "修改" } }));
			Assert.Contains("资料修改成功", after);
			Assert.Equal("changed1@example.com", site.Scalar("select email from member where name='modify1'"));
			// The form is fetched again and posted with only the old password, so the city goes
			// back as FormValues decoded it from the page; the stored value must stay encoded
			// once, not twice.
			Browser.Body(b.PostBack("membermodify.aspx", b.Get("membermodify.aspx"), new Dictionary<string, string> { { "oldpass", "pm" }, { "btPost", "修改" } }));
			Assert.Equal("甲 &amp; 乙", site.Scalar("select city from member where name='modify1'"));
		}

		[Fact]
		public void LostPasswordSetsANewPasswordThatLogsIn()
		{
			Register(site.NewBrowser(), "lost1", "old", "lost1@example.com");
			Browser b = site.NewBrowser();
			string page = b.Get("memberlostpass.aspx");
			// Each step is posted from the answer page of the step before: the name brings up the
			// stored question.
			page = Browser.Body(b.PostBack("memberlostpass.aspx", page, new Dictionary<string, string> { { "tbName", "lost1" }, { "btStep1", "下一步" } }));
			Assert.Contains("我的城市", page);
			// The wrong answer leaves the page on the question step, so the right answer is posted
			// again from the question page, not from the error page.
			string wrong = Browser.Body(b.PostBack("memberlostpass.aspx", page, new Dictionary<string, string> { { "tbAnswer", "北京" }, { "btStep2", "下一步" } }));
			Assert.Contains("找回密码问题不符", wrong);
			page = Browser.Body(b.PostBack("memberlostpass.aspx", page, new Dictionary<string, string> { { "tbAnswer", "上海" }, { "btStep2", "下一步" } }));
			page = Browser.Body(b.PostBack("memberlostpass.aspx", page, new Dictionary<string, string> { { "tbNewPass", "new" }, { "btStep3", "修改密码" } }));
			Assert.Contains("密码修改成功", page);
			Assert.Contains("登录失败", Login(site.NewBrowser(), "lost1", "old"));
			Assert.Contains("登录成功", Login(site.NewBrowser(), "lost1", "new"));
		}

		[Fact]
		public void AMembersNewsWaitsForCheck()
		{
			Browser b = site.NewBrowser();
			// Before any login the submission page refuses.
			Assert.Contains("未登陆会员不能推荐新闻", b.Get("MemberNewsAdd.aspx"));
			Register(b, "writer1", "pw", "writer1@example.com");
			Login(b, "writer1", "pw");
			string page = b.Get("MemberNewsAdd.aspx");
			string done = Browser.Body(b.PostBack("MemberNewsAdd.aspx", page, new Dictionary<string, string> {
				{ "ClassID", "2" }, { "NClassID", "0" }, { "Title", "会员投稿一" }, { "TopicID", "0" }, { "Key", "" }, { "Author", "" },
				{ "Source", "" }, { "TitleImg", "" }, { "Summary", "" }, { "Body", "投稿正文" }, { "Submit", "提交" } }));
			Assert.Contains("添加新闻成功", done);
			// The news lands in article_nc tied to the member's id, and nothing goes to article
			// until it is checked.
			Assert.Equal(1L, site.Scalar("select count(*) from article_nc where title='会员投稿一' and classid=2 and memberid=(select id from member where name='writer1')"));
			Assert.Equal(0L, site.Scalar("select count(*) from article where title='会员投稿一'"));
			// The form is fetched while logged in and posted after logout; nothing is stored, so
			// the login is checked when the form is sent, not only when it is shown.
			page = b.Get("MemberNewsAdd.aspx");
			b.GetResponse("logout.aspx");
			Browser.Body(b.PostBack("MemberNewsAdd.aspx", page, new Dictionary<string, string> {
				{ "ClassID", "2" }, { "NClassID", "0" }, { "Title", "会员投稿二" }, { "TopicID", "0" }, { "Body", "投稿正文" }, { "Submit", "提交" } }));
			Assert.Equal(0L, site.Scalar("select count(*) from article_nc where title='会员投稿二'"));
		}

		[Fact]
		public void MemberInAGroupReadsAMemberOnlyArticle()
		{
			Browser b = site.NewBrowser();
			Register(b, "group1", "pg", "group1@example.com");
			Login(b, "group1", "pg");
			Assert.Contains("不能阅读该新闻", b.Get("show.aspx?id=4&cid=2"));
			// Putting group 1 second in the member's comma list of groups is enough to let the
			// same browser read the article.
			site.Execute("update member set groupid='3,1' where name='group1'");
			Assert.Contains("会员正文 gamma", b.Get("show.aspx?id=4&cid=2"));
		}

		[Fact]
		public void MailSendsTheArticleAddressToAFriend()
		{
			// Counting first lets the message this post sends be found as mails + 1.
			int mails = site.Mail.Count;
			Browser b = site.NewBrowser();
			string page = b.Get("mail.aspx");
			string done = Browser.Body(b.PostBack("mail.aspx", page, new Dictionary<string, string> {
				{ "UserName", "小王" }, { "MailFrom", "wang@example.com" }, { "MailTo", "friend@example.com" }, { "MailCc", "" },
				{ "Url", "http://127.0.0.1/show.aspx?id=1" }, { "Submit", "发送" } }));
			Assert.Contains("邮件已发送", done);
			string mail = site.Mail.Message(mails + 1);
			Assert.Contains("friend@example.com", mail);
			Assert.Contains("小王 向您推荐一篇新闻", mail);
			Assert.Contains("http://127.0.0.1/show.aspx?id=1", mail);
		}
	}
}

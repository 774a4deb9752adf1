/*
 * Tests the admin member pages against the shared site: editing a member's group, deleting a
 * member, passing pending registrations, adding and editing a member, and sending mail. The
 * counters in groups.memberNum and [const].memberNum are checked after each change. Config
 * switches are turned on only inside try blocks and restored in finally, so other tests see the
 * defaults. Mail checks count the captured messages first and read the next one by number.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Article.Tests
{
	[Collection("site")]
	public class AdminMemberTests
	{
		private readonly SiteFixture site;

		public AdminMemberTests(SiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void AMemberEditedIntoAGroupShowsItAndDeletedIsGone()
		{
			// Seeds group 30 and a member in group 1, and adjusts the counters by hand so the
			// moves below start from known values.
			site.Execute("insert into groups (id, name) values (30, '编辑组')");
			site.Execute("insert into member (name, password, email, groupid) values ('groupee', 'X', 'g@example.com', '1')");
			site.Execute("update groups set memberNum=1 where id=1; update [const] set memberNum=memberNum+1");
			Browser b = site.Admin();
			string list = b.Get("admin_member.aspx?where=name&keyword=groupee");
			Assert.Contains("普通会员", list);
			string edit = Browser.Body(b.Click("admin_member.aspx?where=name&keyword=groupee", list, "groupee", "修改"));
			// The edit row's GroupID box has a naming-container prefix. It is captured here so the
			// update posts to that exact name.
			string box = Regex.Match(edit, "name=\"([^\"]+)GroupID\"").Groups[1].Value;
			string done = Browser.Body(b.Click("admin_member.aspx?where=name&keyword=groupee", edit, "groupee", "更新", new Dictionary<string, string> {
				{ box + "GroupID", "30" } }));
			Assert.Contains("修改成功", done);
			Assert.Equal("30", site.Scalar("select groupid from member where name='groupee'"));
			// Moving the member must move one count from group 1 to group 30.
			Assert.Equal(1L, Convert.ToInt64(site.Scalar("select memberNum from groups where id=30")));
			Assert.Equal(0L, Convert.ToInt64(site.Scalar("select memberNum from groups where id=1")));
			Assert.Contains("编辑组", b.Get("admin_member.aspx?where=name&keyword=groupee"));

			// The global count is read just before the delete, so the check does not depend on
			// members added by other tests.
			long members = Convert.ToInt64(site.Scalar("select memberNum from [const]"));
			list = b.Get("admin_member.aspx?where=name&keyword=groupee");
			Browser.Body(b.Click("admin_member.aspx?where=name&keyword=groupee", list, "groupee", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from member where name='groupee'"));
			Assert.Equal(members - 1, Convert.ToInt64(site.Scalar("select memberNum from [const]")));
			Assert.Equal(0L, Convert.ToInt64(site.Scalar("select memberNum from groups where id=30")));
		}

		/// <summary>
		/// Opens the pending list and clicks "通过" (pass) for the name. It then ticks the first
		/// group checkbox (cblGroup$0), adds a remark and posts, and returns the answer page.
		/// </summary>
		private string PassPending(Browser b, string name)
		{
			string list = b.Get("admin_member_check.aspx");
			string pass = Browser.Body(b.Click("admin_member_check.aspx", list, name, "通过"));
			Assert.Contains("cblGroup", pass);
			return Browser.Body(b.PostBack("admin_member_check.aspx", pass, new Dictionary<string, string> { { "cblGroup$0", "1" }, { "tbRemarks", "审核备注" }, { "btPass", "通过" } }));
		}

		[Fact]
		public void APendingRegistrationPassedBecomesAMemberWhoLogsIn()
		{
			site.SetConfig("memberCheck", "true");
			// memberCheck is on only for this registration, and finally turns it off even when the
			// assertion fails.
			try { Assert.Contains("请等待管理员审核", MemberTests.Register(site.NewBrowser(), "pending1", "pp", "pending1@example.com")); }
			finally { site.SetConfig("memberCheck", "false"); }
			Browser b = site.Admin();
			// A registration waiting for review sits in member_nc until it is passed.
			long id = (long)site.Scalar("select id from member_nc where name='pending1'");
			Assert.Contains("pending1@example.com", b.Get("admin_member_ncView.aspx?id=" + id));
			Assert.Contains("审核通过", PassPending(b, "pending1"));
			// Passing gives the member the ticked group 1 and the remark typed on the pass form.
			Assert.Equal("1", site.Scalar("select groupid from member where name='pending1'"));
			Assert.Equal("审核备注", site.Scalar("select remarks from member where name='pending1'"));
			Assert.Contains("登录成功", MemberTests.Login(site.NewBrowser(), "pending1", "pp"));
		}

		[Fact]
		public void APendingRegistrationPassedWithMailActivationGetsItsCode()
		{
			site.SetConfig("memberCheck", "true");
			try { MemberTests.Register(site.NewBrowser(), "pending2", "pp", "pending2@example.com"); }
			finally { site.SetConfig("memberCheck", "false"); }
			site.SetConfig("memberRegVerifyMail", "true");
			// The message count is taken before passing, so the mail sent by the pass is number
			// mails + 1.
			int mails = site.Mail.Count;
			try { Assert.Contains("审核通过，激活码已发送", PassPending(site.Admin(), "pending2")); }
			finally { site.SetConfig("memberRegVerifyMail", "false"); }
			// The activation code read from member_nc must appear in that mail, along with the
			// member's address.
			string code = (string)site.Scalar("select activecode from member_nc where name='pending2'");
			string mail = site.Mail.Message(mails + 1);
			Assert.Contains("pending2@example.com", mail);
			Assert.Contains(code, mail);
		}

		[Fact]
		public void AMemberIsAddedThenEdited()
		{
			Browser b = site.Admin();
			string done = b.Submit("admin_memberadd.aspx", new Dictionary<string, string> {
				{ "name", "added1" }, { "password", "pa" }, { "email", "added1@example.com" }, { "question", "q" }, { "answer", "a" }, { "address", "甲 & 乙" }, { "groupid$0", "1" }, { "btPost", "添加" } });
			Assert.DoesNotContain("保存失败", done);
			long id = (long)site.Scalar("select id from member where name='added1'");
			Assert.Equal("1", site.Scalar("select groupid from member where id=" + id));
			// The edit posts only the email. The address set at add time must survive, stored with
			// "&" encoded as "&amp;".
			b.Submit("admin_memberadd.aspx?id=" + id, new Dictionary<string, string> { { "email", "edited1@example.com" }, { "btPost", "修改" } });
			Assert.Equal("edited1@example.com", site.Scalar("select email from member where id=" + id));
			Assert.Equal("甲 &amp; 乙", site.Scalar("select address from member where id=" + id));
			Assert.Contains("登录成功", MemberTests.Login(site.NewBrowser(), "added1", "pa"));
		}

		[Fact]
		public void SendMailDeliversTheHtmlBody()
		{
			Browser b = site.Admin();
			// With this user agent the page writes the rich-editor start-up script, which the next
			// assertion checks for.
			b.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
			string page = b.Get("admin_sendmail.aspx?mailto=friend2@example.com");
			Assert.Contains("WBTB_InitDocument('MailBody'", page);
			Assert.Contains("value=\"friend2@example.com\"", page);
			int mails = site.Mail.Count;
			string done = Browser.Body(b.PostBack("admin_sendmail.aspx?mailto=friend2@example.com", page, new Dictionary<string, string> {
				{ "tbMailFrom", "admin@example.com" }, { "tbMailCc", "" }, { "tbMailSubject", "站务通知" }, { "MailBody", "<p>你好，<b>朋友</b></p>" }, { "Submit", "发送" } }));
			Assert.Contains("邮件已发送", done);
			string mail = site.Mail.Message(mails + 1);
			Assert.Contains("friend2@example.com", mail);
			Assert.Contains("站务通知", mail);
			Assert.Contains("<p>你好，<b>朋友</b></p>", mail);

			// Text that fails to send comes back as it was typed.
			page = b.Get("admin_sendmail.aspx");
			// A send to "no address" fails. The typed HTML must come back HTML-encoded in the
			// value attribute, so "&lt;" reappears as "&amp;lt;".
			string failed = Browser.Body(b.PostBack("admin_sendmail.aspx", page, new Dictionary<string, string> {
				{ "tbMailTo", "no address" }, { "tbMailSubject", "x" }, { "MailBody", "<p>1 &lt; 2</p>" }, { "Submit", "发送" } }));
			Assert.Contains("value=\"&lt;p&gt;1 &amp;lt; 2&lt;/p&gt;\"", failed);

			// Another browser has no editor: the text the page wrote is sent.
			Browser other = site.Admin();
			page = other.Get("admin_sendmail.aspx?mailto=friend3@example.com");
			mails = site.Mail.Count;
			// No MailBody is posted here. The mail must contain the text the page itself wrote,
			// which includes "friend3 :<br>".
			Assert.Contains("邮件已发送", Browser.Body(other.PostBack("admin_sendmail.aspx?mailto=friend3@example.com", page, new Dictionary<string, string> {
				{ "tbMailSubject", "站务" }, { "Submit", "发送" } })));
			Assert.Contains("friend3 :<br>", site.Mail.Message(mails + 1));
		}
	}
}

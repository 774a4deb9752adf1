/*
 * Drives the site's public pages through fresh Browser instances taken from the shared SiteFixture
 * and checks fragments of the returned HTML. The expected text comes from the rows the fixture's
 * seed data puts in the database: news classes, a topic, a class with paged news, a member-only
 * article and a comment. Some tests also read or change the database directly through Scalar and
 * Execute to check side effects such as hit counts. All classes in the "site" collection share one
 * site and one database, so what a test writes stays there for the others.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Article.Tests
{
	/// <summary>
	/// Marking the class with the "site" collection makes xunit hand it the single SiteFixture of
	/// that collection rather than start a site per class.
	/// </summary>
	[Collection("site")]
	public class FrontTests
	{
		private readonly SiteFixture site;

		public FrontTests(SiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void HomePageShowsNewsWithItsClass()
		{
			string page = site.NewBrowser().Get("default.aspx");
			// The expected strings are literal HTML, including the double space before the closing
			// bracket and the mix of quoted and unquoted attributes, so any change in the
			// templates' spacing or quoting breaks these asserts.
			Assert.Contains("[<a href=list.aspx?cid=1>国内新闻</a>] <a href='show.aspx?id=1&cid=1'  >国内要闻一</a>", page);
			Assert.Contains("<a href=\"list.aspx?cid=4\" class='navlink' >分页测试</a>", page);
		}

		[Fact]
		public void IndexRunsTheDefaultIndexTemplate()
		{
			string page = site.NewBrowser().Get("index.aspx");
			Assert.Contains(">国内要闻一</a>", page);
			Assert.DoesNotContain("No Template File", page);
		}

		[Fact]
		public void ListPagesTheNewsOfAClass()
		{
			Browser b = site.NewBrowser();
			// The asserts fit a descending list split over two pages: items 21 and 02 are on page
			// one, which pushes 01 alone onto page two.
			string first = b.Get("list.aspx?cid=4");
			Assert.Contains(">分页新闻21</a>", first);
			Assert.Contains(">分页新闻02</a>", first);
			Assert.DoesNotContain(">分页新闻01", first);
			// The pager link carries the class as extra query text and writes the ampersand
			// HTML-encoded, in the same form PagerTests checks.
			Assert.Contains("href=\"?page=2&amp;cid=4\">后页</a>", first);
			string second = b.Get("list.aspx?page=2&cid=4");
			// Item 01's title holds an ampersand and double quotes, which the list must write
			// encoded; the admin list is checked for the same encoded text.
			Assert.Contains(">分页新闻01 &amp; &quot;图&quot;</a>", second);
			Assert.DoesNotContain(">分页新闻02</a>", second);
			Assert.Contains("分页新闻01 &amp; &quot;图&quot;", site.Admin().Get("admin_article.aspx?cid=4&page=2"));
		}

		[Fact]
		public void ListOfAClassHoldsItsSubClassesNewsAndATopicListsItsNews()
		{
			Browser b = site.NewBrowser();
			string cls = b.Get("list.aspx?cid=1");
			Assert.Contains(">国内要闻一</a>", cls);
			Assert.Contains(">体育快讯</a>", cls);
			// The sports item shows under class 1 but not under class 2, so the class list also
			// pulls in news from the class's subclasses.
			Assert.DoesNotContain(">体育快讯</a>", b.Get("list.aspx?cid=2"));
			string topic = b.Get("list.aspx?topicid=1");
			Assert.Contains("测试专题 专题", topic);
			Assert.Contains(">国内要闻一</a>", topic);
		}

		[Fact]
		public void ShowCountsAHitAndShowsTheBodyWithPrevAndNext()
		{
			// The count is read before the request so the check holds whatever hits earlier tests
			// left; both values pass through Convert.ToInt64 because Scalar returns an untyped
			// object.
			object before = site.Scalar("select hits from article where articleid=2");
			string page = site.NewBrowser().Get("show.aspx?id=2");
			Assert.Contains("体育正文 beta", page);
			Assert.Equal(Convert.ToInt64(before) + 1, Convert.ToInt64(site.Scalar("select hits from article where articleid=2")));
			Assert.Contains("相关新闻", page);
			Assert.Contains("<a href='show.aspx?id=1&cid=1' >国内要闻一</a>", page);
		}

		[Fact]
		public void ShowAsksAVisitorToLogInForAMemberOnlyArticle()
		{
			// A browser with no member cookie opens the member-only article 4 and must get the
			// login form instead of the body.
			string page = site.NewBrowser().Get("show.aspx?id=4&cid=2");
			Assert.DoesNotContain("会员正文 gamma", page);
			Assert.Contains("memberName", page);
			// Double quotes are turned into single ones so the assert matches the form tag
			// whichever quote the page uses.
			Assert.Contains("action='login.aspx'", page.Replace("\"", "'"));
		}

		[Fact]
		public void SearchFindsByKeywordAndNothingElse()
		{
			Browser b = site.NewBrowser();
			string found = b.Get("search.aspx?where=content&keyword=alpha");
			Assert.Contains(">国内要闻一</a>", found);
			Assert.DoesNotContain(">体育快讯</a>", found);
			string none = b.Get("search.aspx?where=title&keyword=nosuchword");
			// Only the text from myLabel onward is searched, so links elsewhere on the page don't
			// count as results; if myLabel were missing, IndexOf gives -1 and Substring throws.
			Assert.DoesNotContain("show.aspx?id=", none.Substring(none.IndexOf("myLabel")));
			Assert.Contains(">分页新闻21</a>", b.Get("search.aspx?type=new"));
		}

		[Fact]
		public void ACommentPostedAppearsOnRemark()
		{
			Browser b = site.NewBrowser();
			string page = b.Get("remark.aspx?id=1");
			Assert.Contains("第一条评论", page);
			// PostBack keeps the page's hidden fields and overrides them with these; clientDate
			// follows the form Login builds: year, month minus one, day, hour, minute, second.
			HttpResponseMessage r = b.PostBack("remark.aspx?id=1", page, new Dictionary<string, string> {
				{ "UserName", "读者乙" }, { "Body", "新的评论内容" }, { "Face", "3" }, { "clientDate", "2030,0,1,0,0,0" }, { "Submit", "发表评论" } });
			Assert.Contains("评论发表成功", Browser.Body(r));
			// A second browser reads the page so the comment is shown from storage, not only
			// echoed back to the poster.
			string after = site.NewBrowser().Get("remark.aspx?id=1");
			Assert.Contains("新的评论内容", after);
			Assert.Contains("读者乙", after);
			// Posting leaves a cookie named remarked on the poster's browser.
			Assert.Contains("remarked", b.Cookies.GetCookieHeader(new Uri(site.BaseUrl)));
		}

		[Fact]
		public void ScriptFeedWritesTheLatestTitles()
		{
			// The feed is asked for class 4 only, so the class 1 headline must be absent even
			// though it is in the database.
			string js = site.NewBrowser().Get("js.aspx?type=new&num=30&ClassID=4");
			Assert.StartsWith("document.write(\"", js);
			Assert.Contains(">分页新闻21</a>", js);
			Assert.DoesNotContain("国内要闻一", js);
		}

		[Fact]
		public void HotNewsListsCommentedNews()
		{
			string page = site.NewBrowser().Get("hot.aspx");
			Assert.Contains("<a href='javascript:opennews(1)'>国内要闻一</a>", page);
		}

		[Fact]
		public void PictureIndexAndListShowPictureNews()
		{
			Browser b = site.NewBrowser();
			Assert.Contains("国际图片", b.Get("imgindex.aspx"));
			string list = b.Get("imglist.aspx?cid=2");
			Assert.Contains("国际图片", list);
			Assert.Contains("图片摘要", list);
			Assert.DoesNotContain("国际图片", b.Get("imglist.aspx?cid=1"));
			Assert.Contains("国际图片", b.Get("imglist.aspx"));
			Assert.Contains("国际图片", b.Get("imglist.aspx?cid=2&page=9"));
		}

		[Fact]
		public void TopicIndexAndTopicListShowTheTopicsOfAClass()
		{
			Browser b = site.NewBrowser();
			// The topic name holds an ampersand to check that topicindex encodes it; the row stays
			// in the shared database for later tests.
			site.Execute("insert into Atopic (topic, classid) values ('研发 & 设计', 2)");
			string index = b.Get("topicindex.aspx");
			Assert.Contains(">研发 &amp; 设计</a>", index);
			Assert.Contains("<a href=list.aspx?topicid=1 target=_blank>测试专题</a>", index);
			Assert.Contains("topiclist.aspx?classid=1", index);
			Assert.Contains("测试专题", b.Get("topiclist.aspx?classid=1"));
		}
	}
}

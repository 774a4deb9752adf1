/*
 * Exercises news administration through the site: adding, reviewing, editing and deleting news,
 * rights per class, topics, comments and uploads. AddNews and AddForm imitate a real browser: they
 * first post back the class drop-down, then submit the full form, optionally reusing a form
 * fetched earlier. Results are read back through list and show pages and through direct queries on
 * article, article_nc, Aclass, ANclass, Atopic, remark and upload. Some tests change rights
 * directly in the database while a form is open, to check that saving re-reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Article.Tests
{
	[Collection("site")]
	public class AdminNewsTests
	{
		private readonly SiteFixture site;

		public AdminNewsTests(SiteFixture site)
		{
			this.site = site;
		}

		/// <summary>Adds news through admin_articleAdd.aspx in class 2 (from <paramref name="form"/>, an add form opened before) and gives back the page that answers.</summary>
		public static string AddNews(Browser b, string title, string topicId = "0", string upload = "", string body = "", string titleImg = "", string form = null)
		{
			// When form is given, it is posted instead of a freshly fetched one. This lets a test
			// submit a page opened before its rights changed. The body always starts with the
			// title followed by "的正文", which later assertions search for.
			return Browser.Body(b.PostBack("admin_articleAdd.aspx", form ?? AddForm(b), new Dictionary<string, string> {
				{ "ClassID", "2" }, { "NClassID", "0" }, { "Title", title }, { "TopicID", topicId }, { "Key", "" }, { "Author", "编辑" },
				{ "Source", "" }, { "TitleImg", titleImg }, { "Upload", upload }, { "Summary", "" }, { "Body", title + "的正文" + body }, { "Submit", "提交" } }));
		}

		/// <summary>admin_articleAdd.aspx with class 2 picked, as its drop-down posts back.</summary>
		private static string AddForm(Browser b)
		{
			string page = b.Get("admin_articleAdd.aspx");
			// Setting __EVENTTARGET to ClassID imitates the drop-down's auto postback. The page
			// comes back with class 2 picked, ready for the real submit.
			return Browser.Body(b.PostBack("admin_articleAdd.aspx", page, new Dictionary<string, string> { { "ClassID", "2" }, { "__EVENTTARGET", "ClassID" }, { "__EVENTARGUMENT", "" } }));
		}

		private long Id(string table, string title)
		{
			// Returns the articleid of the row with exactly that title. Unboxing the result throws
			// if no row matches.
			return (long)site.Scalar("select articleid from " + table + " where title='" + title + "'");
		}

		[Fact]
		public void NewsAddedWithAddnchkIsPublished()
		{
			Assert.Contains("添加新闻成功", AddNews(site.Admin(), "后台新闻一"));
			long id = Id("article", "后台新闻一");
			Browser reader = site.NewBrowser();
			Assert.Contains("后台新闻一", reader.Get("list.aspx?cid=2"));
			Assert.Contains("后台新闻一的正文", reader.Get("show.aspx?id=" + id));
			// The news just added must also be listed on the admin list for class 2.
			Assert.Contains("后台新闻一", site.Admin().Get("admin_article.aspx?cid=2"));
			Assert.Contains("<b>abc", site.Admin().Get("admin_article.aspx?keyword=abc&where=id"));
		}

		[Fact]
		public void NewsAddedWithoutAddnchkWaitsUntilPassed()
		{
			// This clerk may add news in class 2 but has no review right. The news must go to
			// article_nc and stay out of article until passed.
			Browser clerk = site.AddAdmin("newsclerk", "pc", 3, "addnews", "2");
			Assert.Contains("添加新闻成功", AddNews(clerk, "待审新闻一"));
			Assert.Equal(0L, site.Scalar("select count(*) from article where title='待审新闻一'"));
			Browser b = site.Admin();
			string check = b.Get("admin_newsCheck.aspx");
			Assert.Contains("待审新闻一", check);
			Browser.Body(b.Click("admin_newsCheck.aspx", check, "待审新闻一", "通过"));
			// Passing must take the row out of article_nc, and the news must then show on its
			// public page.
			Assert.Equal(0L, site.Scalar("select count(*) from article_nc where title='待审新闻一'"));
			Assert.Contains("待审新闻一的正文", site.NewBrowser().Get("show.aspx?id=" + Id("article", "待审新闻一")));
		}

		[Fact]
		public void RightsAndClassesDecideWhatAnAdminMayDo()
		{
			// Without the add right, the add page must not render the class picker at all.
			Assert.DoesNotContain("ClassID", site.AddAdmin("noadd2", "p", 3, "remarks", "2").Get("admin_articleAdd.aspx"));
			Assert.Contains("添加新闻成功", AddNews(site.Admin(), "权限新闻一"));
			long id = Id("article", "权限新闻一");
			string listed = site.AddAdmin("chg1", "p", 3, "chgnews", "1").Get("admin_article.aspx?cid=2");
			// The trailing ">" stops a longer id that begins with the same digits from matching
			// the edit link.
			Assert.DoesNotContain("admin_articleEdit.aspx?id=" + id + ">", listed);
			Assert.Contains("admin_articleEdit.aspx?id=" + id + ">", site.AddAdmin("chg2", "p", 3, "chgnews", "2").Get("admin_article.aspx?cid=2"));
			Browser nochk = site.AddAdmin("chk1", "p", 3, "addnews", "2");
			AddNews(nochk, "审核权限新闻");
			// The pass is posted by chk1, which has no review right, using the check list rendered
			// for chk2, whose review right covers class 1 only. The news must stay in article_nc.
			Browser.Body(nochk.Click("admin_newsCheck.aspx", site.AddAdmin("chk2", "p", 3, "chknews", "1").Get("admin_newsCheck.aspx"), "审核权限新闻", "通过"));
			Assert.Equal(1L, site.Scalar("select count(*) from article_nc where title='审核权限新闻'"));

			// Rights taken away while the forms are open: neither the add nor the edit is saved.
			Browser lost = site.AddAdmin("revoked1", "p", 3, "addnews,chgnews", "2");
			// Both forms are opened while the rights are held. The rights are then cleared in the
			// database, so each save must check them again at save time.
			string add = AddForm(lost), edit = lost.Get("admin_articleEdit.aspx?id=" + id);
			site.Execute("update admin set popedom='' where username='revoked1'");
			AddNews(lost, "失权新闻", form: add);
			Assert.Equal(0L, site.Scalar("select count(*) from article_nc where title='失权新闻'"));
			Browser.Body(lost.PostBack("admin_articleEdit.aspx?id=" + id, edit, new Dictionary<string, string> { { "Title", "失权修改" }, { "Submit", "提交" } }));
			Assert.Equal("权限新闻一", site.Scalar("select title from article where articleid=" + id));
		}

		[Fact]
		public void EditChangesTheTitleShown()
		{
			Browser b = site.Admin();
			// An unknown id must give the "not found" message rather than an empty form.
			Assert.Contains("你要修改的新闻不存在", b.Get("admin_articleEdit.aspx?id=99999"));
			AddNews(b, "编辑前标题", "1");
			long id = Id("article", "编辑前标题");
			string page = b.Get("admin_articleEdit.aspx?id=" + id);
			Assert.Contains("value=\"编辑前标题\"", page);
			// A preview and back round trip comes first. The final submit must still work on the
			// page it returns.
			page = Browser.Body(b.PostBack("admin_articleEdit.aspx?id=" + id, page, new Dictionary<string, string> { { "Preview", "预览" } }));
			page = Browser.Body(b.PostBack("admin_articleEdit.aspx?id=" + id, page, new Dictionary<string, string> { { "NoPreview", "返回修改" } }));
			string done = Browser.Body(b.PostBack("admin_articleEdit.aspx?id=" + id, page, new Dictionary<string, string> {
				{ "ClassID", "2" }, { "NClassID", "0" }, { "Title", "编辑后标题" }, { "Key", "" }, { "Author", "" },
				{ "Source", "" }, { "TitleImg", "" }, { "Upload", "" }, { "Summary", "" }, { "Body", "<p class=\"x\">正文</p>" }, { "Htmlable", "on" }, { "Submit", "提交" } }));
			Assert.DoesNotContain("发生错误", done);
			Assert.Contains("编辑后标题", site.NewBrowser().Get("show.aspx?id=" + id));
			Assert.Equal("<p class=\"x\">正文</p>", site.Scalar("select content from article where articleid=" + id));
			// The topic "1" given at add time must survive the edit, which posts no TopicID.
			Assert.Equal(1L, Convert.ToInt64(site.Scalar("select topicid from article where articleid=" + id)));
		}

		[Fact]
		public void DeleteRemovesTheNewsAndItsComments()
		{
			Browser b = site.Admin();
			// Class 2's article count is taken before the add. After the add and delete it must be
			// back to the same value.
			object plain = site.Scalar("select articleNum from Aclass where classid=2");
			AddNews(b, "将删除新闻", "0", "", "", "upload/x.jpg");
			long id = Id("article", "将删除新闻");
			site.Execute("insert into remark (articleid, username, body) values (" + id + ", 'x', '将删除的评论')");
			// Seeds subclass 9 with a count of 1 and moves the news into it, so the delete must
			// bring narticlenum down to 0.
			site.Execute("insert into ANclass (nclassid, nclass, classid, narticlenum) values (9, '将删除子类', 2, 1); update article set nclassid=9 where articleid=" + id);
			string list = b.Get("admin_article.aspx?cid=2");
			// Matching ">将删除新闻</a>" picks the row whose title link is this news.
			Browser.Body(b.Click("admin_article.aspx?cid=2", list, ">将删除新闻</a>", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from article where articleid=" + id));
			Assert.Equal(0L, site.Scalar("select count(*) from remark where articleid=" + id));
			Assert.Equal(plain, site.Scalar("select articleNum from Aclass where classid=2"));
			Assert.Equal(0L, Convert.ToInt64(site.Scalar("select narticlenum from ANclass where nclassid=9")));
			// Other class-2 news must remain listed after the delete.
			Assert.Contains(">会员专享</a>", site.NewBrowser().Get("list.aspx?cid=2"));
		}

		[Fact]
		public void ATopicIsAddedPickedRenamedAndDeleted()
		{
			Browser b = site.Admin();
			string page = b.Get("admin_topicAdd.aspx");
			Browser.Body(b.PostBack("admin_topicAdd.aspx", page, new Dictionary<string, string> { { "ClassID", "2" }, { "TopicName", "后台专题" }, { "Submit", "添加" } }));
			long topic = (long)site.Scalar("select topicid from Atopic where topic='后台专题'");
			Assert.Contains("javascript:pick(" + topic + ",'后台专题')", b.Get("admin_selTopic.aspx?classid=2&formid=myForm"));
			// Paging one class's topics while another admin picks from another class.
			for (int i = 1; i <= 11; i++) site.Execute("insert into Atopic (topic, classid) values ('分页专题" + i.ToString("00") + "', 4)");
			string own = b.Get("admin_selTopic.aspx?classid=4&formid=myForm");
			// Another admin opens the class-2 picker between b's first page and its page click.
			// b's second page must still list class-4 topics.
			site.Admin().Get("admin_selTopic.aspx?classid=2&formid=myForm");
			Assert.Contains("分页专题01", Browser.Body(b.Click("admin_selTopic.aspx?classid=4&formid=myForm", own, "分页专题02", "2")));

			string list = b.Get("admin_topic.aspx");
			string edit = Browser.Body(b.Click("admin_topic.aspx", list, "后台专题", "修改"));
			// Finds the edit input that holds the current topic name and takes its name attribute
			// to post the new name under.
			string box = Regex.Match(Regex.Match(edit, "<input[^>]*value=\"后台专题\"[^>]*>").Value, "name=\"([^\"]+)\"").Groups[1].Value;
			Browser.Body(b.Click("admin_topic.aspx", edit, "后台专题", "更新", new Dictionary<string, string> { { box, "改名专题" } }));
			Assert.Equal("改名专题", site.Scalar("select topic from Atopic where topicid=" + topic));

			// Title, topic and body are posted only with the preview. The back and submit steps
			// post no fields, so these values must be kept across the round trip.
			page = Browser.Body(b.PostBack("admin_articleAdd.aspx", AddForm(b), new Dictionary<string, string> { { "Title", "专题新闻一" }, { "TopicID", topic.ToString() }, { "Body", "专题正文" }, { "Preview", "预览" } }));
			page = Browser.Body(b.PostBack("admin_articleAdd.aspx", page, new Dictionary<string, string> { { "NoPreview", "返回修改" } }));
			Assert.Contains("添加新闻成功", Browser.Body(b.PostBack("admin_articleAdd.aspx", page, new Dictionary<string, string> { { "Submit", "提交" } })));
			Assert.Equal(topic, Convert.ToInt64(site.Scalar("select topicid from article where title='专题新闻一'")));
			Assert.Contains("专题新闻一", site.NewBrowser().Get("list.aspx?topicid=" + topic));
			// Deleting is refused while the topic counts news. newsNum is zeroed directly so the
			// second delete can go through.
			Assert.Contains("不能删除有新闻的专题", Browser.Body(b.Click("admin_topic.aspx", b.Get("admin_topic.aspx"), "改名专题", "删除")));
			site.Execute("update Atopic set newsNum=0 where topicid=" + topic);
			Browser.Body(b.Click("admin_topic.aspx", b.Get("admin_topic.aspx"), "改名专题", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from Atopic where topicid=" + topic));
		}

		[Fact]
		public void ACommentIsDeletedFromAdminRemark()
		{
			site.Execute("insert into remark (articleid, username, body) values (3, 'y', '后台删除的评论')");
			Browser b = site.Admin();
			string list = b.Get("admin_remark.aspx?id=3");
			Assert.Contains("后台删除的评论", list);
			string found = b.Get("admin_remark.aspx?id=3&where=body&keyword=" + Uri.EscapeDataString("后台删除"));
			Assert.Contains("后台删除的评论", found);
			// A keyword that matches nothing must hide the comment.
			Assert.DoesNotContain("后台删除的评论", b.Get("admin_remark.aspx?id=3&where=body&keyword=nothing"));
			string menu = b.Get("admin_remark.aspx");
			Assert.Contains("<option value=\"body\">", menu);
			// With id=0, the body search must still find the comment made on article 3.
			Assert.Contains("后台删除的评论", b.Get("admin_remark.aspx?id=0&where=body&keyword=" + Uri.EscapeDataString("后台删除")));
			Browser.Body(b.Click("admin_remark.aspx?id=3", list, "后台删除的评论", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from remark where body='后台删除的评论'"));
		}

		[Fact]
		public void AnUploadLandsInTheFolderIsListedAndDeleted()
		{
			Browser b = site.Admin();
			// Takes, from the add page's script, the value it uses for the HTML flag when the
			// checkbox is checked, and passes it as ishtml.
			string html = Regex.Match(b.Get("admin_articleAdd.aspx"), "\\.checked \\? \"([^\"]*)\"").Groups[1].Value;
			string url = "upload.aspx?formid=myForm&titleimgid=TitleImg&bodyid=Body&uploadid=Upload&ishtml=" + html;
			string page = b.Get(url);
			MultipartFormDataContent form = new MultipartFormDataContent();
			// Copies every hidden field of the upload form. The values are HTML-decoded because
			// the page writes them encoded.
			foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				form.Add(new StringContent(System.Net.WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
			// addto$0 set to "img" asks for the file to be added as an image. The answer page must
			// then write an <img> of the path into the opener's form.
			form.Add(new StringContent("img"), "addto$0");
			form.Add(new StringContent(""), "aboutfile");
			form.Add(new StringContent("上传"), "Submit");
			ByteArrayContent file = new ByteArrayContent(System.Text.Encoding.ASCII.GetBytes("hello upload"));
			form.Add(file, "myFile", "note.txt");
			string answer = Browser.Body(b.PostMultipart(url, form));
			// The upload is saved first under a temp_ name followed by digits in upload/.
			string path = Regex.Match(answer, @"upload/temp_\d+\.txt").Value;
			Assert.True(File.Exists(Path.Combine(site.Root, path)), answer);
			Assert.Contains("opener.document[\"myForm\"][\"Upload\"]", answer);
			Assert.Contains("<br><img src=" + path + ">", answer);

			Assert.Contains("添加新闻成功", AddNews(b, "带附件的新闻", "0", path, " <a href=" + path + ">附件</a>"));
			// Saving the news must drop "temp_" from the file name, delete the temp file, record
			// an upload row for the article and rewrite the link in the stored content.
			string kept = path.Replace("temp_", "");
			Assert.True(File.Exists(Path.Combine(site.Root, kept)));
			Assert.False(File.Exists(Path.Combine(site.Root, path)));
			Assert.Equal(Id("article", "带附件的新闻"), Convert.ToInt64(site.Scalar("select articleid from upload where path='" + kept + "'")));
			Assert.Contains("<a href=" + kept + ">", (string)site.Scalar("select content from article where title='带附件的新闻'"));

			string name = Path.GetFileName(kept);
			Assert.Contains(name, b.Get("admin_upfiles.aspx"));
			// Requesting the list page with file= set must delete that file from disk.
			b.Get("admin_upfiles.aspx?file=" + name);
			Assert.False(File.Exists(Path.Combine(site.Root, kept)));
		}
	}
}

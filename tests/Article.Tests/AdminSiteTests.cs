/*
 * Tests the admin site-wide pages through the shared site: class order and deletion, subclasses,
 * moving news, recounting, config, styles, templates and backups. Rows are seeded with Execute and
 * outcomes are read from public pages, Scalar queries or files under site.Root. Changes that would
 * affect other tests, such as the site name, are restored in finally. Two tests lower an admin's
 * flag while a form is open and check that nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Article.Tests
{
	[Collection("site")]
	public class AdminSiteTests
	{
		private readonly SiteFixture site;

		public AdminSiteTests(SiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void AClassMovedUpShowsFirstInTheNavigation()
		{
			Browser b = site.Admin();
			string home = site.NewBrowser().Get("default.aspx");
			// The page position of each class link in the home navigation gives the order of the
			// two classes.
			Assert.True(home.IndexOf(">国际新闻</a>") < home.IndexOf(">分页测试</a>"));
			// "<td>分页测试</td>" matches the class row's name cell, so "上移" (move up) is clicked for
			// that class.
			Browser.Body(b.Click("admin_class.aspx", b.Get("admin_class.aspx"), "<td>分页测试</td>", "上移"));
			home = site.NewBrowser().Get("default.aspx");
			Assert.True(home.IndexOf(">分页测试</a>") < home.IndexOf(">国际新闻</a>"));
		}

		[Fact]
		public void AnEmptyClassIsDeletedAndOneWithNewsOrSubClassesIsNot()
		{
			site.Execute("insert into Aclass (classid, class, orderid, lastNode) values (20, '空栏目', 20, -1)");
			Browser b = site.Admin();
			// The class was inserted directly in the database. Clearing the cache lets the search
			// page's class list show it.
			b.Submit("admin_config.aspx", new Dictionary<string, string> { { "Clear", "清除缓存" } });
			Assert.Contains("空栏目</option>", site.NewBrowser().Get("search.aspx"));
			// Deleting a class that has news must be refused with this message.
			Assert.Contains("不能删除含有文章的分类", Browser.Body(b.Click("admin_class.aspx", b.Get("admin_class.aspx"), "<td>国际新闻</td>", "删除")));
			// Giving class 4 a subclass makes its delete refused for a different reason.
			site.Execute("insert into ANclass (nclass, classid) values ('子栏目', 4)");
			Assert.Contains("不能删除含有二级分类的分类", Browser.Body(b.Click("admin_class.aspx", b.Get("admin_class.aspx"), "<td>分页测试</td>", "删除")));
			Browser.Body(b.Click("admin_class.aspx", b.Get("admin_class.aspx"), "<td>空栏目</td>", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from Aclass where classid=20"));
			Assert.DoesNotContain("空栏目", site.NewBrowser().Get("search.aspx"));
		}

		[Fact]
		public void ASubClassIsAddedAndRenamed()
		{
			Browser b = site.Admin();
			b.Submit("admin_nclassAdd.aspx", new Dictionary<string, string> { { "classID", "2" }, { "nclassName", "欧洲" }, { "Submit", "保存" } });
			long id = (long)site.Scalar("select nclassid from ANclass where nclass='欧洲' and classid=2");
			// The new name holds a raw "&" and the logo holds HTML, so the two ways of storing
			// them can be told apart below.
			b.Submit("admin_nclassAdd.aspx?id=" + id, new Dictionary<string, string> { { "nclassName", "欧洲&新闻" }, { "logo", "<img src=e.gif>" }, { "Submit", "保存" } });
			// A further save must leave the name and logo as stored: "&" is encoded in the name,
			// the logo is kept verbatim, and class 2 still has exactly one subclass.
			b.Submit("admin_nclassAdd.aspx?id=" + id, new Dictionary<string, string> { { "Submit", "保存" } });
			Assert.Equal("欧洲&amp;新闻", site.Scalar("select nclass from ANclass where nclassid=" + id));
			Assert.Equal("<img src=e.gif>", site.Scalar("select logo from ANclass where nclassid=" + id));
			Assert.Equal(1L, site.Scalar("select count(*) from ANclass where classid=2"));
		}

		[Fact]
		public void NewsMovedToAnotherClassShowsThere()
		{
			// Class 21 starts with one article counted and class 22 with none, so the move can be
			// checked on class 22's articleNum.
			site.Execute("insert into Aclass (classid, class, orderid, lastNode, articleNum) values (21, '移出栏目', 21, 0, 1)");
			site.Execute("insert into Aclass (classid, class, orderid, lastNode) values (22, '移入栏目', 22, -1)");
			site.Execute("insert into article (title, content, classid) values ('移动的新闻', 'x', 21)");
			Browser b = site.Admin();
			string page = b.Get("admin_move.aspx");
			// Two auto postbacks pick the source class and then the target class before the move
			// is submitted.
			page = Browser.Body(b.PostBack("admin_move.aspx", page, new Dictionary<string, string> { { "ClassID", "21" }, { "__EVENTTARGET", "ClassID" }, { "__EVENTARGUMENT", "" } }));
			page = Browser.Body(b.PostBack("admin_move.aspx", page, new Dictionary<string, string> { { "ToClassID", "22" }, { "__EVENTTARGET", "ToClassID" }, { "__EVENTARGUMENT", "" } }));
			Assert.Contains("新闻转换成功", Browser.Body(b.PostBack("admin_move.aspx", page, new Dictionary<string, string> { { "Submit", "移动" } })));
			Assert.Contains("移动的新闻", site.NewBrowser().Get("list.aspx?cid=22"));
			Assert.Equal(1L, Convert.ToInt64(site.Scalar("select articleNum from Aclass where classid=22")));
		}

		[Fact]
		public void RecountFixesAWrongArticleNum()
		{
			// The expected count includes only rows with imgnews=0, which is what the recount must
			// store after articleNum is set to a wrong 99.
			long real = (long)site.Scalar("select count(*) from article where imgnews=0 and classid=4");
			site.Execute("update Aclass set articleNum=99 where classid=4");
			Assert.Contains("myLabel", site.Admin().Submit("admin_resetNum.aspx", new Dictionary<string, string> { { "Submit", "统计新闻" } }));
			Assert.Equal(real, Convert.ToInt64(site.Scalar("select articleNum from Aclass where classid=4")));
		}

		[Fact]
		public void ASettingSavedOnConfigShowsOnTheHomePage()
		{
			Browser b = site.Admin();
			try
			{
				b.Submit("admin_config.aspx", new Dictionary<string, string> { { "siteName", "新的站名" }, { "memberStatement", "新的注册协议" }, { "Submit", "保存设置" } });
				Assert.Contains("<title>新的站名</title>", site.NewBrowser().Get("default.aspx"));
				Assert.Contains("新的注册协议", site.NewBrowser().Get("memberreg.aspx"));
				// The saved config file must keep a setting that was not posted, pagesize 20.
				Assert.Contains("<pagesize>20</pagesize>", File.ReadAllText(Path.Combine(site.Root, "config.cs")));

				// An administrator moved down a class while the form is open saves nothing.
				Browser demoted = site.AddAdmin("demoted1", "p", 1, null);
				string form = demoted.Get("admin_config.aspx");
				site.Execute("update admin set flag=2 where username='demoted1'");
				Browser.Body(demoted.PostBack("admin_config.aspx", form, new Dictionary<string, string> { { "siteName", "降级站名" }, { "Submit", "保存设置" } }));
				Assert.DoesNotContain("降级站名", File.ReadAllText(Path.Combine(site.Root, "config.cs")));
			}
			finally { site.SetConfig("siteName", "动网新闻"); }
		}

		[Fact]
		public void AStyleIsEditedAndItsCssFileWritten()
		{
			Browser b = site.Admin();
			b.Submit("admin_style.aspx", new Dictionary<string, string> { { "name", "改过的风格" }, { "css", "style/edited.css" }, { "cssBody", "body{color:red}" }, { "Submit", "保存" } });
			Assert.Equal("改过的风格", site.Scalar("select name from style where id=1"));
			// Saving must write the posted cssBody to the named file and point the home page at
			// it.
			Assert.Equal("body{color:red}", File.ReadAllText(Path.Combine(site.Root, "style/edited.css")));
			Assert.Contains("href=\"style/edited.css\"", site.NewBrowser().Get("default.aspx"));
			// A style field that was not posted must keep its value.
			Assert.Equal("pic/vclassbullet.gif", site.Scalar("select picVclassBullet from style where id=1"));
		}

		[Fact]
		public void ATemplateIsAddedListedItsFileEditedAndDeleted()
		{
			// The template file is written before the template is added, with a Page directive and
			// the content "old".
			File.WriteAllText(Path.Combine(site.Root, "tpl_test.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Article.List\" %>old");
			Browser b = site.Admin();
			b.Submit("admin_templateadd.aspx", new Dictionary<string, string> { { "tName", "测试模板" }, { "tSort", "list" }, { "tFile", "tpl_test.aspx" }, { "Submit", "保存" } });
			string list = b.Get("admin_template.aspx");
			Assert.Contains("测试模板", list);
			Assert.Contains("admin_fileedit.aspx?file=tpl_test.aspx", list);
			b.Submit("admin_fileedit.aspx?file=tpl_test.aspx", new Dictionary<string, string> { { "Body", "new content" }, { "Submit", "保存" } });
			Assert.Equal("new content", File.ReadAllText(Path.Combine(site.Root, "tpl_test.aspx")));
			Browser demoted = site.AddAdmin("demoted2", "p", 1, null);
			string form = demoted.Get("admin_fileedit.aspx?file=tpl_test.aspx");
			// As on the config page, lowering the flag after the form is open must stop the file
			// write.
			site.Execute("update admin set flag=2 where username='demoted2'");
			Browser.Body(demoted.PostBack("admin_fileedit.aspx?file=tpl_test.aspx", form, new Dictionary<string, string> { { "Body", "demoted content" }, { "Submit", "保存" } }));
			Assert.Equal("new content", File.ReadAllText(Path.Combine(site.Root, "tpl_test.aspx")));
			Browser.Body(b.Click("admin_template.aspx", list, "测试模板", "删除"));
			Assert.Equal(0L, site.Scalar("select count(*) from aTemplate where tName='测试模板'"));
			// The default template must be refused for deletion.
			Assert.Contains("不能删除默认模板", Browser.Body(b.Click("admin_template.aspx", b.Get("admin_template.aspx"), "默认首页", "删除")));
		}

		[Fact]
		public void ABackupCopyOfTheDatabaseOpens()
		{
			string copy = Path.Combine(site.Root, "backup_test.db");
			// BackName is a full path under the site root. The copy is opened with SQLite and must
			// already hold more than 20 articles.
			Assert.Contains("数据库备份成功", site.Admin().Submit("admin_backup.aspx", new Dictionary<string, string> { { "BackName", copy }, { "Submit", "备份数据库" } }));
			using (Mono.Data.Sqlite.SqliteConnection c = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + copy + ";Version=3;"))
			{
				c.Open();
				Assert.True((long)new Mono.Data.Sqlite.SqliteCommand("select count(*) from article", c).ExecuteScalar() > 20);
			}
			// The target folder is created and a file is put in upload first. The upload backup
			// must copy that file into the folder.
			Directory.CreateDirectory(Path.Combine(site.Root, "upload_backup"));
			File.WriteAllText(Path.Combine(site.Root, "upload", "kept.txt"), "k");
			Assert.Contains("上传文件备份成功", site.Admin().Submit("admin_backup.aspx", new Dictionary<string, string> { { "BackUploadPath", "upload_backup" }, { "Submit2", "备份上传文件" } }));
			Assert.True(File.Exists(Path.Combine(site.Root, "upload_backup", "kept.txt")));
		}
	}
}

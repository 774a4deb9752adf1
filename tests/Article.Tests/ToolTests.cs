/*
 * Tests three database conversion pages against a single SQLite file in the site root. Each test
 * uses Make to build that file in one of the three source schemas and seed it with a few rows. Run
 * then loads the page, presses its start button and checks for the completion text. Finally the
 * test opens the file again and queries it to check the converted rows, tables and files. Every
 * test rewrites the same tool.db, so they rely on the shared collection fixture and must not run
 * at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace Article.Tests
{
	/// <summary>The database tools, each run through its page on a small database in its source schema.</summary>
	[Collection("tools")]
	public class ToolTests
	{
		/// <summary>
		/// This fixture is shared by the "tools" collection and supplies the site root directory
		/// and new browser sessions.
		/// </summary>
		private readonly ToolSiteFixture site;

		public ToolTests(ToolSiteFixture site)
		{
			this.site = site;
		}

		// Index names follow the stand-in's rule for Jet's per-table names: table_index.
		private const string OldDvNewsNet = @"
create table Aclass (classid integer primary key autoincrement, class nvarchar(50), orderid int default 0, articleNum int default 0, imgNewsNum int default 0, topicNum int default 0);
create table Anclass (nclassid integer primary key autoincrement, nclass nvarchar(50), classid int default 0, norderid int default 0, narticlenum int default 0);
create table article (articleid integer primary key autoincrement, content text, title nvarchar(50), nclassid int default 0, classid int default 0, nkey nvarchar(50),
  writer nvarchar(50), writefrom nvarchar(50), ishtml bit default 0, headline bit default 0, imgnews bit default 0, titleimg nvarchar(100), topicid int default 0,
  userid int default 0, summary nvarchar(255), highlight bit default 0, permitgroups nvarchar(255), isshow bit default -1, hits int default 0, dayhits int default 0,
  weekhits int default 0, remarkNum int default 0, dateandtime datetime);
create index article_articleid on article (articleid);
create index article_classid on article (classid);
create index article_nclassid on article (nclassid);
create index article_imgnews on article (imgnews);
create table member (ID integer primary key autoincrement, name nvarchar(100), password nvarchar(100), email nvarchar(100), groupid int, remarks nvarchar(100));
create table [const] (articleNum int default 0, imgNewsNum int default 0, hiddenNum int default 0, memberNum int default 0, hitDay datetime, hitWeek datetime);
create table remark (remarkid integer primary key autoincrement, articleid int, username nvarchar(50), body nvarchar(255), face int default 0, ip nvarchar(20), dateAndTime datetime);
create table admin (id integer primary key autoincrement, username nvarchar(50), password nvarchar(50), flag int, popedom nvarchar(255), classids nvarchar(255), nclassids nvarchar(255), addnum int default 0);
create index admin_addnum on admin (addnum);
insert into Aclass (classid, class) values (7, '老栏目');
insert into Anclass (nclassid, nclass, classid) values (3, '老子栏目', 7);
insert into article (articleid, title, content, classid, nclassid, titleimg, imgnews, isshow) values (11, '已发布的老新闻', '正文', 7, 3, 'upload/ref.jpg', -1, -1);
insert into article (articleid, title, content, classid, isshow) values (12, '未审核的老新闻', '待审正文', 7, 0);
insert into member (name, password, groupid) values ('oldmember', 'X', 1);
insert into [const] (articleNum) values (1);
insert into remark (articleid, username, body) values (11, 'r', '评论');
insert into admin (username, password, flag, addnum) values ('oldadmin', '21232F297A57A5A743894A0E4A801FC3', 1, 0);
";

		/// <summary>
		/// This seed has two admins whose flags are 1 and 3, and one article whose content holds
		/// angle brackets, so the test can check flag mapping and HTML escaping.
		/// </summary>
		private const string DvNewsAsp = @"
create table aclass (classid integer primary key autoincrement, class nvarchar(50));
create table anclass (nclassid integer primary key autoincrement, nclass nvarchar(50), classid int);
create table admin (id integer primary key autoincrement, username nvarchar(50), password nvarchar(50), flag int);
create table article (articleid integer primary key autoincrement, title nvarchar(50), content text, classid int, nclassid int, nkey nvarchar(50), hits int default 0,
  dateandtime datetime, writer nvarchar(50), writefrom nvarchar(50));
create index article_articleid on article (articleid);
create index article_nclassid on article (nclassid);
insert into aclass (classid, class) values (5, 'ASP栏目');
insert into anclass (nclassid, nclass, classid) values (2, 'ASP子栏目', 5);
insert into admin (username, password, flag) values ('aspadmin', 'secret', 1);
insert into admin (username, password, flag) values ('aspclerk', 'clerk', 3);
insert into article (articleid, title, content, classid, nclassid, hits, dateandtime) values (21, 'ASP新闻', 'ASP<正文>', 5, 2, 9, '2005-03-04 10:00:00');
";

		/// <summary>
		/// Classes, subclasses and topics are linked only by name in this schema, and admins carry
		/// an oskey instead of a flag. The many one-column tables exist only so that the tool finds
		/// every table it expects.
		/// </summary>
		private const string HxNews = @"
create table [const] (imgpath nvarchar(100));
create table bigclass (bigclassname nvarchar(50));
create table smallclass (bigclassname nvarchar(50), smallclassname nvarchar(50));
create table special (specialname nvarchar(50));
create table news (newsid integer primary key autoincrement, bigclassname nvarchar(50), smallclassname nvarchar(50), title nvarchar(100), author nvarchar(50),
  original nvarchar(50), updatetime datetime, content text, about nvarchar(50), click int default 0, checked bit default -1, image int default 0,
  focusnews bit default 0, specialname nvarchar(50));
create table admin (id integer primary key autoincrement, username nvarchar(50), password nvarchar(50), oskey nvarchar(20), loginip nvarchar(20),
  logintime datetime, logouttime datetime, logintimes int);
create index admin_oskey on admin (oskey);
create table ad (id int); create table allysite (id int); create table announce (id int); create table counters (id int); create table friendsite (id int);
create table gstbook (id int); create table menu (id int); create table research (id int); create table sitecolor (id int); create table [user] (id int);
create table usergrade (id int);
insert into [const] (imgpath) values ('newsimg/');
insert into bigclass (bigclassname) values ('HX大类');
insert into smallclass (bigclassname, smallclassname) values ('HX大类', 'HX小类');
insert into special (specialname) values ('HX专题');
insert into news (newsid, bigclassname, smallclassname, title, author, updatetime, content, about, click, image, focusnews, specialname)
  values (31, 'HX大类', 'HX小类', 'HX新闻', '作者', '2006-01-02 08:00:00', 'HX正文', '关键', 4, 0, -1, 'HX专题');
insert into admin (username, password, oskey) values ('hxsuper', 'pw1', 'super');
insert into admin (username, password, oskey) values ('hxeditor', 'pw2', '');
";

		/// <summary>
		/// The old file is deleted first so each test starts from an empty database; opening the
		/// connection creates a new file. The caller owns the returned connection and must close it
		/// before running a page.
		/// </summary>
		private SqliteConnection Make(string sql)
		{
			string path = Path.Combine(site.Root, "tool.db");
			File.Delete(path);
			SqliteConnection c = Open();
			new SqliteCommand(sql, c).ExecuteNonQuery();
			return c;
		}

		private SqliteConnection Open()
		{
			SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(site.Root, "tool.db") + ";Version=3;");
			c.Open();
			return c;
		}

		/// <summary>
		/// Integer results are widened to long so they compare equal to long literals such as 1L in
		/// Assert.Equal.
		/// </summary>
		private static object Scalar(SqliteConnection c, string sql)
		{
			object v = new SqliteCommand(sql, c).ExecuteScalar();
			return v is int ? (long)(int)v : v;
		}

		/// <summary>
		/// The page is fetched first so that the postback carries that page's form state. The
		/// assertion fails the test if the page does not show its completion text.
		/// </summary>
		private string Run(string page)
		{
			Browser b = site.NewBrowser();
			string answer = Browser.Body(b.PostBack(page, b.Get(page), new Dictionary<string, string> { { "Submit", "开始转换" } }));
			Assert.Contains("转换完成", answer);
			return answer;
		}

		/// <summary>
		/// Article 12 is unpublished (isshow 0), so after the upgrade it should exist only in
		/// article_nc. Only ref.jpg is named by an article, so only that file should survive the
		/// upload cleanup.
		/// </summary>
		[Fact]
		public void UpgradeConvertsAnOlderDvNewsNetDatabase()
		{
			Make(OldDvNewsNet).Close();
			string upload = Path.Combine(site.Root, "upload");
			File.WriteAllText(Path.Combine(upload, "ref.jpg"), "referenced");
			File.WriteAllText(Path.Combine(upload, "unref.jpg"), "not referenced");
			Run("Upgrade.aspx");
			using (SqliteConnection c = Open())
			{
				Assert.Equal("已发布的老新闻", Scalar(c, "select title from article where articleid=11"));
				Assert.Equal(0L, Scalar(c, "select count(*) from article where articleid=12"));
				Assert.Equal(1L, Scalar(c, "select count(*) from article_nc where title='未审核的老新闻' and content='待审正文' and classid=7"));
				Assert.Equal("老栏目", Scalar(c, "select class from Aclass where classid=7"));
				// The referenced image is expected to be recorded in the upload table against
				// article 11.
				Assert.Equal(11L, Scalar(c, "select articleid from upload where path='upload/ref.jpg'"));
				Assert.Equal(6L, Scalar(c, "select count(*) from style"));
				Assert.Equal(1L, Scalar(c, "select count(*) from member where name='oldmember' and male=-1"));
				// The count of 1 matches the single seeded remark.
				Assert.Equal(1L, Scalar(c, "select remarkNum from [const]"));
				// The upgrade is expected to change the type of member.groupid to nvarchar(255).
				Assert.Equal("nvarchar(255)", Scalar(c, "select type from pragma_table_info('member') where name='groupid'").ToString().ToLower());
			}
			Assert.True(File.Exists(Path.Combine(upload, "ref.jpg")));
			Assert.False(File.Exists(Path.Combine(upload, "unref.jpg")));
		}

		/// <summary>
		/// Unlike the other two tests, this source has none of the newer tables, so the tool must
		/// create them.
		/// </summary>
		[Fact]
		public void Dv2netConvertsADvNewsAspDatabase()
		{
			Make(DvNewsAsp).Close();
			Run("dv2net.aspx");
			using (SqliteConnection c = Open())
			{
				Assert.Equal("ASP栏目", Scalar(c, "select class from aclass where classid=5"));
				Assert.Equal("ASP新闻", Scalar(c, "select title from article where articleid=21"));
				// Angle brackets in the ASP content are expected to be stored HTML-escaped.
				Assert.Equal("ASP&lt;正文&gt;", Scalar(c, "select content from article where articleid=21"));
				// The plain password "secret" is expected to be replaced by this fixed 32-digit
				// hex string.
				Assert.Equal("5EF50BDFAEBA5BE9DABDC9804099A663", Scalar(c, "select password from admin where username='aspadmin'"));
				// An admin with source flag 3 is expected to end up with flag 2.
				Assert.Equal(2L, Scalar(c, "select flag from admin where username='aspclerk'"));
				foreach (string table in new[] { "article_nc", "upload", "style", "Atopic", "const", "groups", "member", "member_nc", "remark" })
					Assert.Equal(1L, Scalar(c, "select count(*) from sqlite_master where type='table' and name='" + table + "'"));
				// The constant table is expected to hold exactly one row after conversion.
				Assert.Equal(1L, Scalar(c, "select count(*) from [const]"));
			}
		}

		/// <summary>
		/// This source links rows by name, so the checks below compare the numeric ids the tool
		/// must assign.
		/// </summary>
		[Fact]
		public void Hx2netConvertsAnHxNewsDatabase()
		{
			Make(HxNews).Close();
			Run("hx2net.aspx");
			using (SqliteConnection c = Open())
			{
				// The big class's new id is read once and then expected both on its subclass and
				// on the article.
				long classid = (long)Scalar(c, "select classid from Aclass where class='HX大类'");
				Assert.Equal(classid, Scalar(c, "select classid from Anclass where nclass='HX小类'"));
				Assert.Equal(classid, Scalar(c, "select classid from article where title='HX新闻'"));
				Assert.Equal("作者", Scalar(c, "select writer from article where title='HX新闻'"));
				// The news row's focusnews of -1 is expected to become headline -1.
				Assert.Equal(1L, Scalar(c, "select count(*) from article where title='HX新闻' and headline=-1"));
				Assert.Equal(Scalar(c, "select topicid from Atopic where topic='HX专题'"), Scalar(c, "select topicid from article where title='HX新闻'"));
				// An oskey of "super" is expected to map to flag 1, and an empty oskey to flag 2.
				Assert.Equal(1L, Scalar(c, "select flag from admin where username='hxsuper'"));
				Assert.Equal(2L, Scalar(c, "select flag from admin where username='hxeditor'"));
				Assert.Equal("6E41B2A40D4B468E72F9C010F750921E", Scalar(c, "select password from admin where username='hxsuper'"));
				// The source tables are expected to be dropped once their rows have been moved.
				Assert.Equal(0L, Scalar(c, "select count(*) from sqlite_master where name in ('news','bigclass','smallclass','special')"));
				Assert.Equal(6L, Scalar(c, "select count(*) from style"));
			}
		}
	}
}

using System;
using Xunit;

namespace Article.Tests
{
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
			site.Execute("insert into article (title, content, classid, headline) values ('首页测试新闻', '正文', 2, 1)");
			string page = site.NewBrowser().Get("default.aspx");
			Assert.Contains(">首页测试新闻</a>", page);
			Assert.Contains("[<a href='list.aspx?cid=2'>国际新闻</a>] <a href='show.aspx?id=", page);
		}
	}
}

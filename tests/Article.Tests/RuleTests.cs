/*
 * Unit tests for helper classes used without the running site: the Pager's HTML, Users.HavePopedom
 * list matching, Time.FormatTime and Encode's SQL, HTML and UBB conversions. The assembly
 * attribute below turns off parallel runs for every test class in this assembly, including those
 * that change the shared site's config and database.
 */
using System;
using Talradex.Pager;
using Xunit;
using EncodeText = Talradex.Encode.Encode;
using TimeText = Talradex.Time.Time;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Article.Tests
{
	public class PagerTests
	{
		[Fact]
		public void LabelsSetAfterConstructionAreTheOnesShown()
		{
			// The arguments work out as page 2 of 95 records at 10 per page with extra query text:
			// 95 / 10 rounds up to 10 pages, so Last links to 10, Next to 3, and First and Prev to
			// 1.
			Pager page = new Pager(2, 95, 10, "&cid=3");
			// Labels set after the constructor must still show in Text, and no default label may
			// remain.
			page.First = "First"; page.Last = "Last"; page.Prev = "Prev"; page.Next = "Next"; page.Pages = " pages";
			string text = page.Text;
			Assert.Contains("href=\"?page=1&amp;cid=3\">First</a>", text);
			Assert.Contains("href=\"?page=1&amp;cid=3\">Prev</a>", text);
			Assert.Contains("href=\"?page=3&amp;cid=3\">Next</a>", text);
			Assert.Contains("href=\"?page=10&amp;cid=3\">Last</a>", text);
			Assert.Contains("共10 pages/第2 pages", text);
			Assert.DoesNotContain("首页", text);
		}

		[Fact]
		public void FirstPageGreysBackLinksAndBlocksOfFivePages()
		{
			// On page 1 the back links are grey text, the current page [1] is not a link, page
			// numbers come in blocks of five, and [>>] jumps to page 6, the start of the next
			// block.
			string first = new Pager(1, 95, 10, "").Text;
			Assert.Contains("<font class=gray>首页</font> | <font class=gray>前页</font>", first);
			Assert.Contains("<font class=gray>[1]</font>", first);
			Assert.Contains("\">[5]</a>", first);
			Assert.DoesNotContain("[6]", first);
			Assert.Contains("href=\"?page=6\">[>>]</a>", first);

			// Page 7 sits in the block 6 to 10: [<<] goes to page 5, the end of the block before,
			// and no [>>] follows because 10 is the last page.
			string seventh = new Pager(7, 95, 10, "").Text;
			Assert.Contains("href=\"?page=5\">[<<]</a>", seventh);
			Assert.Contains("\">[10]</a>", seventh);
			Assert.DoesNotContain("[>>]", seventh);
		}

		[Fact]
		public void PageBeyondTheLastFallsBackToTheFirstAndNoRecordsIsOnePage()
		{
			// 25 records at 10 per page make 3 pages; asking for page 9, past the last one, shows
			// page 1.
			Assert.Contains("共3页/第1页", new Pager(9, 25, 10, "").Text);
			// Zero records still make one page, with its forward links grey as well.
			string empty = new Pager(1, 0, 10, "").Text;
			Assert.Contains("共1页/第1页", empty);
			Assert.Contains("<font class=gray>后页</font> | <font class=gray>尾页</font>", empty);
		}
	}

	public class UsersTests
	{
		// A user that is not logged in has class 0: rights come from the lists alone.
		private readonly Talradex.Users.Users user = new Talradex.Users.Users("", "", "");

		[Fact]
		public void HavePopedomFindsAnItemAnywhereInTheList()
		{
			// A right is found as a whole comma-separated item at the start, middle or end of the
			// list.
			Assert.True(user.HavePopedom("addnews", "addnews"));
			Assert.True(user.HavePopedom("addnews,chgnews,chknews", "addnews"));
			Assert.True(user.HavePopedom("addnews,chgnews,chknews", "chgnews"));
			Assert.True(user.HavePopedom("addnews,chgnews,chknews", "chknews"));
		}

		[Fact]
		public void HavePopedomRefusesPartsOfItemsAndAnEmptyList()
		{
			// Only whole items match: "2" is not found inside "12" in any position, neither a
			// prefix ("addn") nor a suffix ("news") counts, and an empty list grants nothing.
			Assert.False(user.HavePopedom("", "addnews"));
			Assert.False(user.HavePopedom("addnchk,chgnews", "addn"));
			Assert.False(user.HavePopedom("1,12,13", "2"));
			Assert.False(user.HavePopedom("12,3", "2"));
			Assert.False(user.HavePopedom("3,12", "2"));
			Assert.False(user.HavePopedom("addnews", "news"));
		}
	}

	public class TimeTests
	{
		[Fact]
		public void FormatTimeUsesTheConfiguredFormat()
		{
			DateTime t = new DateTime(2020, 3, 4, 5, 6, 7);
			// A format string is applied as a .NET custom date format.
			Assert.Equal("2020/03/04 05:06", TimeText.FormatTime(t, "yyyy/MM/dd HH:mm"));
		}

		[Fact]
		public void FormatTimeWithoutFormatIsRelativeToToday()
		{
			// With an empty or null format, a date before yesterday gives yyyy-MM-dd, a time today
			// gives the today prefix with HH:mm, and one minute before midnight counts as
			// yesterday.
			Assert.Equal("2020-03-04", TimeText.FormatTime(new DateTime(2020, 3, 4), ""));
			Assert.Equal("今 " + DateTime.Today.AddHours(1).ToString("HH:mm"), TimeText.FormatTime(DateTime.Today.AddHours(1), null));
			Assert.StartsWith("昨 ", TimeText.FormatTime(DateTime.Today.AddMinutes(-1), ""));
		}
	}

	public class EncodeTests
	{
		[Fact]
		public void SqlEncodeDoublesQuotes()
		{
			// Both single and double quotes are doubled.
			Assert.Equal("o''k \"\"x\"\"", EncodeText.SqlEncode("o'k \"x\""));
		}

		[Fact]
		public void HtmlEncodeKeepsLinesAndDoubleSpaces()
		{
			// A newline becomes <br> and two spaces become one full-width space.
			Assert.Equal("a<br>b　c", EncodeText.HtmlEncode("a\nb  c"));
		}

		[Fact]
		public void UbbCodeTurnsTagsIntoHtml()
		{
			string html = EncodeText.UbbCode("[b]bold[/b] [url=http://a.example/]site[/url]\n[img]p.gif[/img] [color=red]x[/color]");
			// StartsWith leaves room for anything written after the converted tags.
			Assert.StartsWith("<b>bold</b> <a href='http://a.example/' target=_blank>site</a><br><img src='p.gif' border=0> <font color='red'>x</font>", html);
		}
	}
}

/*
 * Builds an HTML pager bar in the constructor from the current page, record count, page size and a
 * query suffix that is added to every link. The constructor writes first, previous, next and last
 * links, a page count, and a block of up to five numbered links into a buffer. Text then swaps the
 * default labels for the public label fields, so those fields must be set before Text is read.
 */
using System;
using System.Net;
using System.Text;

namespace Talradex.Pager
{
	public class Pager
	{
		private string _copyright;
		public string Copyright
		{
			get
			{
				return (_copyright);
			}
		}
		public static readonly string UserID = "示例新闻.Net免费版";

		private StringBuilder _text = new StringBuilder();

		public string First = "首页";
		public string Last = "尾页";
		public string Prev = "前页";
		public string Next = "后页";
		public string Pages = "页";

		public Pager(int curPage,int recordNum,int pageSize,string query)
		{
			_copyright = "　<a href=http://www.news.example/ title=示例新闻.Net><font class=gray>示例新闻.Net</font></a>";

			int i_numStart,i_pageTotal;
			int blockSize = 5;
			// The encoded query goes straight after each page number in the href, with no
			// separator added here.
			query = WebUtility.HtmlEncode(query);
			
			// The page total rounds up, so 23 records at 10 per page gives 3 pages, and zero
			// records still yields one page.
			i_pageTotal = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(recordNum) / pageSize));
			if (i_pageTotal == 0) i_pageTotal = 1;
			// A page past the end falls back to page 1.
			if (curPage > i_pageTotal) curPage = 1;

			if (curPage <= blockSize)
			{
				i_numStart = 1;
			}else
			{
				// This is the first page of the five-page block holding curPage: page 12 gives
				// floor(11/5)*5+1 = 11.
				i_numStart = Convert.ToInt32(Math.Floor((double)(curPage -1) / (double)blockSize)) * blockSize + 1;
			}
			
			_text.Append("<table cellpadding=0 cellspacing=0 width=100%><tr><td>");
			if (curPage > 1) 
			{
				_text.Append("<a href=\"?page=1");
				_text.Append(query);
				_text.Append("\">首页</a> | <a href=\"?page=");
				_text.Append(curPage-1);
				_text.Append(query);				
				_text.Append("\">前页</a>");
			}
			else
			{
				_text.Append("<font class=gray>首页</font> | <font class=gray>前页</font>");
			}

			if (curPage < i_pageTotal ) 
			{
				_text.Append(" | <a href=\"?page=");
				_text.Append(curPage+1);
				_text.Append(query);			
				_text.Append("\">后页</a> | <a href=\"?page=");
				_text.Append(i_pageTotal);
				_text.Append(query);	
				_text.Append("\">尾页</a>");
			}
			else
			{
				_text.Append(" | <font class=gray>后页</font> | <font class=gray>尾页</font>");
			}

			_text.Append("</td><td align=right>共");
            _text.Append(i_pageTotal);
            _text.Append("页/第");
			_text.Append(curPage);
			_text.Append("页　　");

			if (i_numStart > 1)
			{
				_text.Append("<a href=\"?page=");
				_text.Append(i_numStart-1);
				_text.Append(query);
				_text.Append("\">[<<]</a> ");
			}
			
			for (int p=i_numStart; p < i_numStart+blockSize; p++)
			{
				if (p == curPage)
				{
                    _text.Append("<font class=gray>[" + p + "]</font> ");
				}
				else
				{
                    _text.Append("<a href=\"?page=");
                    _text.Append(p);
                    _text.Append(query);
                    _text.Append("\">[");
                    _text.Append(p);
                    _text.Append("]</a> ");
				}
				// The block stops at the last page, so with 3 pages only [1] to [3] are shown.
				if (p == i_pageTotal) 
				{
					break;
				}
			}
			
			// The [>>] link appears only when the next block's first page exists.
			if (i_numStart+blockSize <= i_pageTotal) 
			{
				_text.Append("<a href=\"?page=");
				_text.Append(i_numStart+blockSize);
				_text.Append(query);	
				_text.Append("\">[>>]</a> ");
			}
			_text.Append("</td></tr></table>");

		}
		public string Text
		{
			get 
			{
				// Each pattern includes the surrounding tag brackets or the text that follows, so
				// only the label spots written above are replaced.
				return (_text.ToString().Replace(">首页<", ">" + First + "<").Replace(">前页<", ">" + Prev + "<")
					.Replace(">后页<", ">" + Next + "<").Replace(">尾页<", ">" + Last + "<")
					.Replace("页/第", Pages + "/第").Replace("页　　", Pages + "　　"));
			}
		}
	}
}

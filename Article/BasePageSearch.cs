/*
 * Writes the site's search form as HTML to the response, and reuses a cached copy of that markup
 * when one exists. On a cache miss it builds the form from localized labels in lang and fills the
 * category dropdown through GetClass. It then writes the markup and stores it under the SearchBar
 * cache key, so later requests skip the rebuild.
 */
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Data;

namespace Article
{
	public class BasePageSearch : BasePage
	{

		public void SearchBar()
		{
			// 输出搜索框
			string ss = (string)Cache[Talradex.Consts.CacheName.SearchBar];
			// The cached markup is written unchanged, so on this path the category options are not
			// rebuilt from DTclass.
			if ( ss!=null )
				Response.Write(ss);
			else
			{
				StringBuilder mySB = new StringBuilder();
				mySB.Append("<table height=30 align=center><tr>");
				mySB.Append("<form method='get' name='myform' action='search.aspx'>");
				mySB.Append("<td align=center>");
				mySB.Append(lang["news_search"].ToString());
				mySB.Append("<select name='Where' size='1'>");
				mySB.Append("<option value='title'>");
				mySB.Append(lang["news_search_title"].ToString());
				mySB.Append("</option>");
				mySB.Append("<option value='content'>");
				mySB.Append(lang["news_search_content"].ToString());
				mySB.Append("</option>");
				mySB.Append("<option value='writer'>");
				mySB.Append(lang["news_search_author"].ToString());
				mySB.Append("</option>");
				mySB.Append("</select>");
				mySB.Append("<select name='ClassID' size='1'>");
				mySB.Append("<option selected value='0'>");
				mySB.Append(lang["news_search_class"].ToString());
				mySB.Append("</option>");
				// Category options follow the fixed option with value 0, which is selected first.
				GetClass(ref mySB);
				mySB.Append("</select> ");
				mySB.Append("<input type='text' name='Keyword' size=10 class='inputbg' value='' maxlength='50' > <script>function proLoadimg(){var i=new Image;i.src='pic/search_over.gif';}proLoadimg();</script>");
				mySB.Append("<input type='image' src='pic/search.gif' onmouseover=\"this.src='pic/search_over.gif'\" onmouseout=\"this.src='pic/search.gif'\" align=absmiddle alt='");
				mySB.Append(lang["news_search_submit"].ToString());
				mySB.Append("'></td>");
				mySB.Append("</form>");
				mySB.Append("</tr></table>");
				Response.Write(mySB.ToString());
				Cache[Talradex.Consts.CacheName.SearchBar] = mySB.ToString();
			}
		}

		/// <summary>
		/// Appends one option per class row and draws a text tree in front of each name, which
		/// relies on the rows arriving in tree-walk order.
		/// </summary>
		private void GetClass ( ref StringBuilder mySB )
		{
			// 取得所有可用目录
			DataTable myDT = DTclass();
			// bNode[d] holds whether the latest row at depth d had more siblings after it, so
			// deeper rows draw a vertical bar in column d; depth must stay below 10 or the
			// indexing throws.
			bool[] bNode = new bool[10];
			for ( int i=0; i<myDT.Rows.Count; i++ )
			{
				DataRow myDR = myDT.Rows[i];	// 取第i行
				string wk = "";
				bool bLast = (bool)myDR["lastNode"];
				int dep = (int)myDR["depth"];
				int child = (int)myDR["child"];
				string cUrl = myDR["cUrl"].ToString();
				// This is set before the skip check, so a skipped row still shapes the tree lines
				// of the rows after it.
				bNode[dep] = (! bLast);
				// Top-level rows with no children, a non-empty cUrl and more siblings after them
				// are left out of the dropdown.
				if ( dep==0 && child==0 && cUrl!="" && (!bLast) )
					continue;
				for ( int j=0; j<dep; j++ )
					if ( bNode[j] )
						wk += "│";
					else
						wk += "　";	// 全角空格代替8个半角空格!
				if ( bLast )
					wk += "└";
				else
					wk += "├";
				mySB.Append("<option value=");
				mySB.Append(myDR["classid"]);
				mySB.Append(">");
				mySB.Append(wk);
				mySB.Append(myDR["class"]);
				mySB.Append("</option>");
			}
		}
	}
}

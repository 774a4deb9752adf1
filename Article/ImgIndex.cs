/*
 * Writes an HTML table of image articles grouped by top-level class, and caches the finished
 * markup. GetList writes the cached string if there is one; otherwise it builds the table with
 * GetTopic and stores it. For each class, GetTopic queries up to four image articles across that
 * class and its child classes, then adds a row linking to more. GetTopic reads lang, myConst and
 * style, which Page_Load prepares first.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Talradex;

namespace Article
{
	public class ImgIndex : BasePage
	{
		public void Page_Load(Object sender, EventArgs E)
		{
			lang = GetLanguage("imgindex.aspx");
			InitPage();
			InitConst();
			InitStyle();
		}

		public void GetList()
		{
			string cachedList = null;
			StringBuilder sbCacheName = new StringBuilder();
			sbCacheName.Append(Talradex.Consts.CacheName.ImgIndex);
			// The cast yields null when nothing is cached under this key, which triggers a
			// rebuild.
			cachedList = (string)Cache[sbCacheName.ToString()];
			if (cachedList != null) {
				Response.Write(cachedList);
				return;
			}
			System.Data.DataTable DT = DTclass();
			StringBuilder mySB = new StringBuilder();
			// Only top-level classes (parentid 0) with canadd set are listed, in orderid order.
			GetTopic(ref mySB, DT.Select("parentid=0 and canadd=1","orderid"));
			Response.Write(mySB.ToString());
			Cache[sbCacheName.ToString()] = mySB.ToString();
		}

		private void GetTopic(ref StringBuilder mySB,System.Data.DataRow[] rows)
		{
			mySB.Append("<table width=100% cellpadding=5 cellspacing=0 border=0 style=\"table-layout:fixed;word-break:break-all\">");
			foreach(System.Data.DataRow row in rows){
				int linecount=0;
				string ClassIDList="";
				// Keeps only entries that parse as integers, so "3, x,5" becomes "3,5".
				ClassIDList=SafeIDList(ChildIDs((int)row["classid"]));

				mySB.Append("<tr><td width=30 align=center style=layout-flow:vertical-ideographic class='tdbg-dark'>");
				mySB.Append(row["class"]);
				mySB.Append("</td>");


				// Picks rows whose imgnews flag is -1, newest articleid first.
				myCommand.CommandText="select top 4 titleimg,title,articleid,classid, permitGroups,aUrl from article where imgnews=-1 and classid in (" + ClassIDList + ") order by articleid desc";
				ConnOpen();
				myReader=myCommand.ExecuteReader();

				while (myReader.Read()){

					string titleimg,title,permitGroups,aUrl;
					int articleid,classid;

					titleimg=myReader["titleimg"].ToString();
					title=myReader["title"].ToString();
					articleid=(int)myReader["articleid"];
					permitGroups= myReader["permitGroups"].ToString();
					aUrl= myReader["aurl"].ToString();
					classid=(int)myReader["classid"];

					mySB.Append("<td class=tdbg align=center width=24%>");

					mySB.Append("<a href='");
					// Without aUrl the link goes to show.aspx with the article and class ids;
					// otherwise aUrl is used as the link.
					if (aUrl=="")

					{
						mySB.Append("show.aspx?id=");
						mySB.Append(articleid);
						mySB.Append("&cid=");
						mySB.Append(classid);
					}
					else
						mySB.Append(aUrl);
					mySB.Append("' ");
					if(myConst.OpenNews)mySB.Append(" target='_blank'>");
					else mySB.Append(">");
					mySB.Append(FlashImg(titleimg));
					mySB.Append("<br>");

					if (permitGroups!="")
					{
						mySB.Append("<img src='");
						mySB.Append(style.PicLock);
						mySB.Append("' align=absmiddle title=");
						mySB.Append(lang["alt_member_only"]);
						mySB.Append(" border=0>");
					}

					mySB.Append(title);
					mySB.Append("</a></td>");
					linecount++;
				}

				// The reader is closed before the next class reuses the same command.
				myReader.Close();

				// Pads each row to four cells; with one article, colspan is 3, so with the label
				// cell the row spans five columns, like the footer.
				if (linecount<4){
					mySB.Append("<td class=tdbg colspan=");
					mySB.Append(4-linecount);
					mySB.Append(" >&nbsp;</td>");
				}

				mySB.Append("</tr><tr class='tdbg-dark' height=35><td colspan=5 align=right><a href=imglist.aspx?cid=");
				mySB.Append(row["classid"]);
				mySB.Append(">");
				mySB.Append(lang["more"]);
				mySB.Append("<b>");
				mySB.Append(row["class"]);
				mySB.Append("</b>");
				mySB.Append(lang["img_news"]);
				mySB.Append("</a></td></tr>");

			}

			mySB.Append("</table>");


		}

		private static string SafeIDList(string ids)
		{
			StringBuilder sb = new StringBuilder();
			// A null input is treated as empty.
			foreach (string part in (ids ?? "").Split(','))
			{
				int id;
				if (int.TryParse(part.Trim(), out id))
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append(id);
				}
			}
			return sb.ToString();
		}

	}
}

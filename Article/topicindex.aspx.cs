/*
 * Renders an HTML index of topic categories in which each category row from DTclass gets a title
 * cell plus a cell listing its ten newest topics and a "more" link. GetList writes cached markup
 * when present; otherwise it builds the markup through GetTopic, writes it, and caches it for
 * myConst.CacheTime seconds. GetTopic depends on the command, style and constants prepared in
 * Page_Load.
 */
using System;
using System.Text;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talradex.Consts;
using System.Data;

namespace Article {
	public class TopicIndex : BasePage { //专题索引
		public Label CopyRight;
		public void Page_Load(Object sender, EventArgs E) {
			ConnOpen();
			lang=GetLanguage("topicindex.aspx");
			InitConst();
			InitStyle();
			CopyRight.Text = myConst.Copyright;
		}
		//显示
		public void GetList() {
			string myCacheContent;
			StringBuilder mySB=new StringBuilder();
			StringBuilder myCacheName = new StringBuilder();
			myCacheName.Append("newsTopicIndex");
			// The key is fixed, so every request gets the same cached markup until it expires.
			myCacheContent=(string) Cache[myCacheName.ToString()];
			if (myCacheContent!=null){
				Response.Write(myCacheContent);
				return;
			}
			DataView myDataView = DTclass().DefaultView;
			GetTopic(ref mySB, ref myDataView);
			Response.Write(mySB.ToString());
			//結果放入 cache
			Cache.Insert(myCacheName.ToString(), mySB.ToString(), null, DateTime.Now.AddSeconds(myConst.CacheTime), System.TimeSpan.Zero);
		}
		//取得专题
		private void GetTopic(ref StringBuilder mySB, ref DataView dv)
		{
			mySB.Append("<table width=100% cellpadding=5 cellspacing=0 border=0 >");
			StringBuilder mySBT=new StringBuilder();
			StringBuilder mySBI=new StringBuilder();
			// i counts categories, and two categories share a table row. An even i opens a title
			// row and an item row, and an odd i closes and flushes them.
			int i=0;
			foreach (DataRow DR in dv.Table.Rows)
			{
				if (i%2==0){
					mySBT.Append("<tr height=25 class=title1>");
					mySBI.Append("<tr class=tdbg>");
				}
				mySBT.Append("<td width=50% >&nbsp;<b>");
				mySBT.Append(HttpUtility.HtmlEncode(DR["class"].ToString()));
				mySBT.Append("</b></td>");
				mySBI.Append("<td valign=top>");
				// The query runs once per category on the shared command, with only the parameter
				// changing.
				myCommand.CommandText="select top 10 topicid,topic,topictime from Atopic where classid=@classid order by topicid desc";
				myCommand.Parameters.Clear();
				myCommand.Parameters.AddWithValue("@classid", DR["classid"]);
				myReader=myCommand.ExecuteReader();
				while (myReader.Read()){
					mySBI.Append("<img src='"+style.PicBullet+"' align=absmiddle>");
					mySBI.Append("<a href=list.aspx?topicid=");
					mySBI.Append(myReader.GetInt32(0));
					mySBI.Append(" target=_blank>");
					mySBI.Append(HttpUtility.HtmlEncode(myReader.GetString(1)));
					mySBI.Append("</a>&nbsp;");
					// Topics dated before today are shown with the gray class, and today's topics
					// are shown with the time class.
					if (myReader.GetDateTime(2)<DateTime.Today.Date)
						{mySBI.Append(" <font class=gray>(");}
					else
						{mySBI.Append(" <font class=time>(");}
					mySBI.Append(Talradex.Time.Time.FormatTime(myReader.GetDateTime(2)));
					mySBI.Append(")</font>");
					mySBI.Append("<br>");
				}
				// The reader is closed before the next category's ExecuteReader runs on the same
				// command.
				myReader.Close();
				myCommand.Parameters.Clear();
				mySBI.Append("<span style='width:100%;text-align:right'><a href=topiclist.aspx?classid=");
				mySBI.Append(DR["classid"]);
				mySBI.Append(">更多专题...</a>&nbsp;</span>");

				if (i%2==1){
					mySBT.Append("</tr>");
					mySBI.Append("</tr>");
          mySB.Append(mySBT.ToString());
          mySBT.Remove(0,mySBT.Length);
          mySB.Append(mySBI.ToString());
          mySBI.Remove(0,mySBI.Length);
				}
				i++;
			}
			// With three categories, the loop ends with i at 3. The third row is then still open,
			// so an empty cell pads it before it is flushed.
			if (i%2==1){
				mySBT.Append("<td></td></tr>");
				mySBI.Append("<td></td></tr>");
				mySB.Append(mySBT.ToString());
        mySBT.Remove(0,mySBT.Length);
        mySB.Append(mySBI.ToString());
        mySBI.Remove(0,mySBI.Length);
			}
			mySB.Append("</table>");
		}
	}
}

/*
 * Renders one page of topics for a class. Page_Load opens the connection, runs the page setup,
 * then puts the class name into NameLabel. GetList reads the class's stored topic count, fetches
 * the requested page of topics newest first by topicID, writes each topic as a link, and then
 * writes the pager. Both methods run queries through the same myCommand and myReader fields, so
 * each reader is closed before the next query runs.
 */
namespace Article {
    using System;
    using System.Web;
    using Talradex.Pager;
    
    
    public class TopicList : BasePage {
        
        public System.Web.UI.WebControls.Label NameLabel;
        
        /// <summary>
        /// The connection is opened first because GetName and GetList run their queries on it.
        /// </summary>
        public void Page_Load(object sender, System.EventArgs E) {
            ConnOpen();
            lang=GetLanguage("topiclist.aspx");
            this.InitPage();
            this.InitConst();
            this.InitStyle();
            this.GetName();
        }
        
        /// <summary>
        /// If no class row matches, NameLabel keeps whatever text it already had.
        /// </summary>
        private void GetName() {
            int id = classID;
            myCommand.CommandText = "select class from Aclass where classID=" + id;
            myReader = myCommand.ExecuteReader();
            if (myReader.Read()) {
                NameLabel.Text = HttpUtility.HtmlEncode(myReader.GetString(0));
            }
            myReader.Close();
        }
        
        public void GetList() {
            string pagerQuery;
            string countSql;
            string ctrlSql1;
            string ctrlSql2;
            string ctrlSql3;
            int PageSelected;
            int i;
            int num = this.myConst.PageSize;
            int id = classID;
            // A missing page parameter means page 1. A value that is not an integer makes
            // Int32.Parse throw.
            if (Request.QueryString["page"] != null) {
                PageSelected = System.Int32.Parse(Request.QueryString["page"]);
            }
            else {
                PageSelected = 1;
            }
            countSql = "select topicNum from Aclass where classID=" + id;
            ctrlSql1 = "select top " 
                        + num 
                        + " topicID, topic, topictime from Atopic where classID=" 
                        + id + " order by topicID desc";
            // This finds the last topicID on the previous page. With num=20 and page 3, the inner
            // query takes the 40 newest IDs, and the ascending outer query returns the oldest of
            // them, which is the 40th newest.
            ctrlSql2 = "select top 1 topicid from Atopic where topicid in(select top " 
                        + num * (PageSelected - 1) 
                        + " topicID from Atopic where ClassID=" 
                        + id + " order by topicid desc) order by topicid asc";
            // The ID from ctrlSql2 is appended after the "<", so the page holds the num topics
            // just below it.
            ctrlSql3 = "select top " 
                        + num 
                        + "  topicID, topic, topictime from  Atopic where Classid=" 
                        + id + "  and topicid<";
            pagerQuery = "&ClassID=" + id;
            myCommand.CommandText = countSql;
            myReader = myCommand.ExecuteReader();
            int total;
            if (myReader.Read()) {
                total = myReader.GetInt32(0);
            }
            else {
                // With no class row, nothing is written, not even the pager.
                myReader.Close();
                return;
            }
            myReader.Close();
            int pageCount = System.Convert.ToInt32(Math.Ceiling(System.Convert.ToDouble(total) / num));
            if (PageSelected == 1) {
                myCommand.CommandText = ctrlSql1;
            }
            else {
                myCommand.CommandText = ctrlSql2;
                myReader = myCommand.ExecuteReader();
                if (myReader.Read()) {
                    i = myReader.GetInt32(0);
                }
                else {
                    // When the previous page is past the end, the page query runs with topicid<0.
                    i = 0;
                }
                myReader.Close();
                myCommand.CommandText = ctrlSql3 + i + " order by topicid desc";
            }
            myReader = myCommand.ExecuteReader();
            while (myReader.Read()) {
                Response.Write("<img src='");
                Response.Write(this.style.PicBullet);
                Response.Write("' align=absmiddle><a href='list.aspx?topicid=");
                Response.Write(myReader.GetInt32(0));
                Response.Write("' target=_blank>");
                Response.Write(HttpUtility.HtmlEncode(myReader.GetString(1)));
                Response.Write("</a>&nbsp;");
                // Topics older than today get the gray class and today's get the time class. Both
                // format the time the same way.
                if (myReader.GetDateTime(2) < System.DateTime.Today.Date) {
                    Response.Write(" <font class=gray>(");
                    Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(2)));
                }
                else {
                    Response.Write(" <font class=time>(");
                    Response.Write(Talradex.Time.Time.FormatTime(myReader.GetDateTime(2)));
                }
                Response.Write(")</font><br>");
            }
            myReader.Close();
            // The pager gets the page, the total, the page size and the ClassID query suffix for
            // building its links.
            Pager pager = new Pager(PageSelected, total, num, pagerQuery);
            Response.Write("<table width=95% align=center height=40><tr><td align=center>");
            Response.Write(pager.Text);
            Response.Write("</td></tr></table>");
        }
        
        public TopicList() {
        }
    }
}

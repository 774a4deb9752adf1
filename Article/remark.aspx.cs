/*
 * Shows the comments posted on one article and accepts new ones, keyed by the ID query value.
 * Page_Load opens the shared connection, loads the article's title and class values, then sets up
 * constants and style. If the request carries a posted username it first runs Addnew, which stores
 * the comment and bumps the counters. ShowList then reads one page of remarks through the same
 * myCommand and myReader. Each step reuses that shared command and reader, so each reader is
 * closed before the next query runs.
 */
namespace Article
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Text.RegularExpressions;
    using Talradex.Encode;
    using Talradex.Pager;

    public class Remark : BasePage
    {
        public System.Web.UI.WebControls.Button Submit;
        public System.Web.UI.WebControls.Literal TitleLiteral;
        public System.Web.UI.WebControls.Literal PageLiteral;
        public System.Web.UI.WebControls.Literal ltMsg;
        public System.Web.UI.WebControls.PlaceHolder phMsg;
        public System.Web.UI.WebControls.PlaceHolder phMain;
        public System.Web.UI.WebControls.TextBox Body;
        public System.Web.UI.WebControls.TextBox UserName;
        public System.Web.UI.WebControls.RadioButtonList Face;
        public System.Web.UI.WebControls.Repeater myRepeater;
        public WbControls.ClientDateControl clientDate;
        /// <summary>
        /// Taken from the ID query value and used in every query on this page; it stays 0 if
        /// Page_Load returns before parsing it.
        /// </summary>
        private int ArticleID;
        private int nclassID;

        public void Page_Load(Object sender, EventArgs E)
        {
            ConnOpen();
            lang=GetLanguage("remark.aspx");
            this.InitPage();
            this.ltMsg.Text = "";
            // Without an ID the page returns before InitConst and InitStyle, so nothing is listed.
            if (this.Request.QueryString["ID"] != null)
                this.ArticleID 
                    = Int32.Parse(this.Request.QueryString["ID"]);
            else
                return;
            this.myCommand.CommandText
                = "select title, classid, nclassid from article where articleID="
                + this.ArticleID;
            myReader = myCommand.ExecuteReader();
            // A missing article still runs InitConst and InitStyle so the page renders, but it
            // skips posting and listing.
            if(myReader.Read())
            {
                this.TitleLiteral.Text
                    = "<a href=show.aspx?id="
                    + this.ArticleID
                    + ">"
                    + myReader.GetString(0)
                    + "</a>";
                classID = (int)myReader["classid"];
                nclassID = (int)myReader["nclassid"];
            }
            else
            {
                myReader.Close();
                this.TitleLiteral.Text="新闻不存在";
                this.InitConst();
                this.InitStyle();
                return;
            }
            myReader.Close();
            this.InitConst();
            this.InitStyle();
            // Posting runs before ShowList so the incremented remarkNum already counts the new
            // comment.
            if(this.Request.Form["username"]!=null)
                Addnew();
            ShowList();
        }

        public void Addnew()
        {
            string username;
            string body;
            string face;
            string ip;
            string sql;
            HttpCookie remarkCookie;
            
            remarkCookie = Request.Cookies["remarked"];
            this.phMsg.Visible = true;
            this.phMain.Visible=false;
            
            // The cookie set below acts as a throttle: while it exists, every further post only
            // shows the message.
            if (remarkCookie != null)
                ltMsg.Text = "评论发布失败，请不要灌水！";
            else
            {
                username = Talradex.Encode.Encode.SqlEncode(
                                Server.HtmlEncode(Request.Form["username"]));
                body = Talradex.Encode.Encode.SqlEncode(
                                Server.HtmlEncode(Request.Form["body"]));
                // Each non-empty comma-separated entry is used as a regex pattern. It is matched
                // against the already HTML- and SQL-encoded body, so entries must match the
                // encoded form.
                foreach(string hide in myConst.RemarkHide.Split(','))
                {
                    if(hide.Length>0)
                        body = Regex.Replace(body, hide, "***",
                            RegexOptions.IgnoreCase); 
                }
                face=this.Request.Form["face"];
                ip=Request.UserHostAddress;
                // The ? is an OleDb positional placeholder filled by the one parameter added
                // below; the name given to AddWithValue does not affect binding.
                sql="insert into remark (articleID,username, body, face, ip) values("
                    + this.ArticleID + ",'"
                    + username + "','"
                    + body + "',?,'"
                    + ip + "')";
                myCommand.CommandText = sql;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("face", face ?? String.Empty);
                myCommand.ExecuteNonQuery();
                // Cleared again so the following update commands run with no leftover parameter.
                myCommand.Parameters.Clear();
                // article.remarkNum is the row count ShowList pages by, so it has to stay in step
                // with the insert.
                myCommand.CommandText = "update article set remarkNum=remarkNum+1 where articleID="+this.ArticleID;
                myCommand.ExecuteNonQuery();
                myCommand.CommandText="update const set remarkNum=remarkNum+1";
                myCommand.ExecuteNonQuery();
                ltMsg.Text = "评论发表成功！";

                remarkCookie = new HttpCookie("remarked");
                // Expiry is the client's time plus RemarkInterval minutes, which sets how long
                // further posts are refused.
                remarkCookie.Expires = clientDate.Value
                    .AddMinutes(myConst.RemarkInterval);
                remarkCookie.Path = Request.ApplicationPath;
                Response.Cookies.Add(remarkCookie);
            }
        }
        
        private void ShowList()
        {
            string sqlCount;
            string sql; 
            string sqlIDs;
            string pageLink;
            Int32 pageCount;
            Int32 currentPage;
            Int32 beginRowid;
            Int32 endRowid;
            Int32 dataRows;
            Int32 setStart;
            Int32 setLimit;
            DataSet ds = new DataSet();
            if (this.Request.QueryString["page"] != null)
                currentPage = Int32.Parse(this.Request.QueryString["page"]);
            else 
                currentPage = 1;
            sqlCount="select remarkNum from article where articleID="
                   + this.ArticleID;
            sqlIDs
                   = "select remarkid from remark where ArticleID=" + this.ArticleID
                   + " order by remarkid";
            // The remarkID range bounds are appended later, once the IDs for the requested page
            // are known.
            sql="select top " + myConst.PageSize
                   + " username, body, face, dateandtime from remark where ArticleID=" 
                   + this.ArticleID 
                   + "  and remarkID<=";
            pageLink = "&ID=" + this.ArticleID;

            myCommand.CommandText=sqlCount;
            this.myReader=myCommand.ExecuteReader();
            if(myReader.Read())
                dataRows=myReader.GetInt32(0);
            else 
            {
                myReader.Close();
                return;
            }
            myReader.Close();
            if(dataRows<1) return;
            pageCount=Convert.ToInt32(Math.Ceiling(
                                Convert.ToDouble(dataRows)/myConst.PageSize));
            // A page number past the end is clamped to the last page.
            if(currentPage>pageCount) currentPage=pageCount;
            myCommand.CommandText=sqlIDs;
            // IDs are read in ascending order and pages count back from the newest. With 25 rows
            // and PageSize 10, page 1 gives setStart 15 (the ten newest) and page 3 gives setStart
            // -5, so setLimit becomes 5 and setStart 0.
            setStart = dataRows-currentPage*myConst.PageSize;
            if(setStart<0)
            {
                setLimit = myConst.PageSize+setStart;
                setStart = 0;
            }
            else
                setLimit = myConst.PageSize;
            // Fill skips setStart rows and keeps at most setLimit rows, so only this page's IDs
            // are loaded.
            this.myAdapter.Fill(ds, setStart, setLimit, "maxid");
            if(ds.Tables["maxid"].Rows.Count>0)
            {
                // Rows are ascending, so the first row is the lowest ID and the last row is the
                // highest ID on the page.
                beginRowid=(int)ds.Tables["maxid"].Rows[0][0];
                endRowid=(int)ds.Tables["maxid"].Rows[ds.Tables["maxid"].Rows.Count-1][0];
            }
            else
            {
                // With no IDs, both bounds are 0 and the range query below matches only a remarkid
                // of 0.
                endRowid=0;
                beginRowid=0;
            }

            // The inclusive ID range, capped by top PageSize and sorted newest first, yields
            // exactly the page picked above.
            myCommand.CommandText=sql+endRowid
                +" and remarkid>="+beginRowid
                +" order by remarkid desc";
            this.myReader=myCommand.ExecuteReader();
            this.myRepeater.DataSource=myReader;
            this.myRepeater.DataBind();
            myReader.Close();

            // The pager builds its links from the clamped page, the stored count and pageLink, so
            // the article ID is carried along.
            Talradex.Pager.Pager p 
                = new Talradex.Pager.Pager(currentPage, dataRows, 
                                            myConst.PageSize, pageLink);
            this.PageLiteral.Text=p.Text;
        }
    }
}

/*
 * Renders a cached HTML table of the most-commented articles for each article category. Page_Load
 * opens the database connection and initialises the page's language and settings. GetList then
 * serves the table from the cache, or on a miss builds it through GetHot and caches it. GetHot
 * runs one query per category row from DTclass on the shared myCommand and myReader, appending
 * rows to the caller's StringBuilder.
 */
namespace Article
{

using System;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web.Caching;


public class Hot:BasePage
{
     public void Page_Load(Object sender,EventArgs E){
        // The connection is opened first because GetHot queries through myCommand.
        ConnOpen();
        lang=GetLanguage("hot.aspx");
        InitPage();
        InitConst();
        InitStyle();

    }





    public void GetList(){
        string thisCache;
        StringBuilder mySB = new StringBuilder();
        StringBuilder thisCacheName = new StringBuilder();
        thisCacheName.Append("newsHotIndex");
        // The key is fixed, so every visitor gets the same HTML; null means the entry is missing
        // or has expired.
        thisCache=(string)Cache[thisCacheName.ToString()];
        if(thisCache!=null){
            Response.Write(thisCache);
        }
        else{
            DataView dv = DTclass().DefaultView;
            GetHot(ref mySB,ref dv);
            Response.Write(mySB.ToString());
            // The expiry is absolute, not sliding: with CacheTime 60, the entry lasts one minute
            // however often it is read.
            Cache.Insert(thisCacheName.ToString(),mySB.ToString(),null,DateTime.Now.AddSeconds(myConst.CacheTime),System.Web.Caching.Cache.NoSlidingExpiration);
        }
    }
    private void GetHot(ref StringBuilder mySB,ref DataView dv){

        mySB.Append("<table width=100% cellpadding=5 cellspacing=0 border=0 >");
        // Iterates dv.Table.Rows rather than the view itself, so any sort or filter on dv is
        // ignored. Each category adds a header row and a body row.
        foreach(DataRow myRow in dv.Table.Rows){
            mySB.Append("<tr><td class='summary-title' >&nbsp;>> <b>");
            mySB.Append(myRow["class"]);
            mySB.Append("</b> 热点新闻</td></tr>");
            mySB.Append("<tr><td class=tdbg>");
            // Only articles with at least one remark are listed, at most 10, ordered by remark
            // count; ties go to the higher articleid.
            myCommand.CommandText = "select top 10 title,articleid,remarkNum,permitGroups from article where remarkNum>0 and classid="
                            + Convert.ToInt32(myRow["classid"]) + " order by remarknum desc,articleid desc";
            myReader = myCommand.ExecuteReader();
            // The first Read tells an empty result from a non-empty one, and the while loop
            // continues from the second row.
            if(myReader.Read()){
                    mySB.Append("<img src='");
                    mySB.Append(style.PicBullet);
                    mySB.Append("' align=absmiddle>");
                 // A non-null permitGroups adds the lock icon.
                 if(!Convert.IsDBNull(myReader["permitGroups"])){
                    mySB.Append("<img src='");
                     mySB.Append(style.PicLock);
                     mySB.Append("' align=absmiddle title=限会员>");
                 }

                mySB.Append("<a href='javascript:opennews(");
                mySB.Append(myReader.GetInt32(1));
                mySB.Append(")'>");
                mySB.Append(myReader.GetString(0));
                mySB.Append("</a> <font class=gray>(共有评论");
                mySB.Append(myReader.GetInt32(2));
                mySB.Append("个)</font><br>");

                while(myReader.Read()){
                    mySB.Append("<img src='");
                    mySB.Append(style.PicBullet);
                    mySB.Append("' align=absmiddle>");
                    if(!Convert.IsDBNull(myReader["permitGroups"])){
                        mySB.Append("<img src='");
                        mySB.Append(style.PicLock);
                        mySB.Append("' align=absmiddle title=限会员>");
                    }
                    mySB.Append("<a href='javascript:opennews(");
                    mySB.Append(myReader.GetInt32(1));
                    mySB.Append(")'>");
                    mySB.Append(myReader.GetString(0));
                    mySB.Append("</a> <font class=gray>(共有评论");
                    mySB.Append(myReader.GetInt32(2));
                    mySB.Append("个)</font><br>");
                }
            }
            else{
                mySB.Append("&nbsp;本分类暂无评论文章");
            }
            // The reader is closed before the next category reuses myCommand, because an open
            // reader would block the next ExecuteReader.
            myReader.Close();
            mySB.Append("</td></tr>");
        }
        mySB.Append("</table>");
    }
}
}

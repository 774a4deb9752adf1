/*
 * Runs a one-time, in-place upgrade of the site's database schema and data, started from a button
 * on this page. Page_Load hides the completion panel on every request, and Submit_OnClick runs the
 * whole migration in sequence over one OleDb connection. The migration rebuilds article indexes,
 * moves articles with isshow=0 into a new article_nc table, and records uploaded files that
 * articles still reference, deleting the rest. It then seeds six rows into a new style table and
 * adds columns and tables for categories, members, counters, admins and articles. The steps run in
 * a fixed order with no transaction, so an exception stops the run where it occurs and every
 * earlier statement stays applied.
 */
using System;
using System.Web;
using System.Data;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace Article
{
	public class Upgrade : BasePage
	{
		/// <summary>
		/// Shown before the upgrade runs and hidden once Submit_OnClick reaches its end.
		/// </summary>
		public HtmlTable Readme;
		/// <summary>
		/// Shown only after every upgrade statement has succeeded.
		/// </summary>
		public HtmlTable Over;

		/// <summary>
		/// Page_Load runs before the click handler on a postback, so Over is hidden here and only
		/// made visible again by the last lines of Submit_OnClick.
		/// </summary>
		public void Page_Load(Object sender, EventArgs e) 
		{
			Over.Visible = false;
		}

		public void Submit_OnClick(Object sender, EventArgs e) 
		{
			// Allows the request up to 3600 seconds (one hour), because the handler walks every
			// hidden article and every uploaded file.
			Server.ScriptTimeout = 3600;


			string str;

			// One command object is shared by all direct statements, the adapter's SelectCommand
			// and the command builder, so whatever CommandText is current when Update is called
			// decides which table the generated INSERT targets.
			OleDbConnection MyConnection = new OleDbConnection(myConst.ConnString);
			OleDbCommand myCommand = new OleDbCommand();
			OleDbDataReader myReader;

			OleDbDataAdapter myAdapter = new OleDbDataAdapter();
			OleDbCommandBuilder myBuilder = new OleDbCommandBuilder();
            				
			myCommand.Connection = MyConnection;
			myAdapter.SelectCommand = myCommand;
			myBuilder.DataAdapter=myAdapter;
			
			DataSet myDataset = new DataSet();

			// The connection is opened once and reused by every statement below; it is closed only
			// at the end of the success path.
			MyConnection.Open();

			// Each drop index throws if that index does not exist, so this block expects the
			// pre-upgrade set of article indexes to be present.
			myCommand.CommandText = "drop index articleid on article";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "drop index classid on article";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "drop index nclassid on article";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "drop index imgnews on article";
			myCommand.ExecuteNonQuery();

			// classid and nclassid are rebuilt as two-column indexes, each with articleid as the
			// second key.
			myCommand.CommandText = "create index classid on article (classid asc,articleid asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index nclassid on article (nclassid asc,articleid asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index imgnews on article (imgnews asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index hits on article (hits asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index dayhits on article (dayhits asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index weekhits on article (weekhits asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index headline on article (headline asc)";
			myCommand.ExecuteNonQuery();

			//表article_nc
			str = "create table article_nc (";
			// The identity key means rows copied into article_nc get new ids, since the select
			// below does not read articleid from article.
			str += "articleid int identity(1,1) not null constraint PK_article_nc primary key, ";
			str += "content text null, ";
			str += "title nvarchar(50) null, ";
			str += "nclassid int null default 0, ";
			str += "classid int null default 0, ";
			str += "nkey nvarchar(50) null , ";
			str += "writer nvarchar(50) null, ";
			str += "writefrom nvarchar(50) null, ";
			str += "isHtml bit null default 0, ";
			str += "headline bit null default 0, ";
			str += "imgNews bit null default 0, ";
			str += "titleImg nvarchar(100) null, ";
			str += "topicid int null default 0, ";
			str += "userid int null default 0, ";
			str += "memberid int null default 0, ";
			str += "summary nvarchar(255) null, ";			
			str += "highlight bit null default 0, ";
			str += "permitGroups nvarchar(255) null )";

			myCommand.CommandText = str;
			myCommand.ExecuteNonQuery();

			// Loads every article with isshow=0 into a DataTable named article; memberid is not
			// read because article has no such column until later in this handler.
			myCommand.CommandText = "select content,title,nclassid, classid, nkey, writer, writefrom, ishtml, headline, imgnews, titleimg, topicid, userid, summary, highlight, permitgroups from article where isshow=0";
			myAdapter.Fill(myDataset,"article");

			// article_nc is still empty here; the fill only brings in its column schema so new
			// rows can be built against it.
			myCommand.CommandText = "select content,title,nclassid, classid, nkey, writer, writefrom, ishtml, headline, imgnews, titleimg, topicid, userid, summary, highlight, permitgroups from article_nc";
			// RefreshSchema forces the builder to regenerate its INSERT from the new CommandText,
			// so Update writes to article_nc instead of article.
			myBuilder.RefreshSchema();
			myAdapter.Fill(myDataset,"article_nc");

			// Copies each hidden article field by field; the new rows are in Added state, so the
			// Update after the loop issues one INSERT per row, and article_nc.memberid takes its
			// default of 0.
			foreach(DataRow sourceRow in myDataset.Tables["article"].Rows)
			{
				DataRow bRow = myDataset.Tables["article_nc"].NewRow();
				bRow["content"] = sourceRow["content"];
				bRow["title"] = sourceRow["title"];
				bRow["nclassid"] = sourceRow["nclassid"];
				bRow["classid"] = sourceRow["classid"];
				bRow["nkey"] = sourceRow["nkey"];
				bRow["writer"] = sourceRow["writer"];
				bRow["writefrom"] = sourceRow["writefrom"];
				bRow["ishtml"] = sourceRow["ishtml"];
				bRow["headline"] = sourceRow["headline"];
				bRow["imgnews"] = sourceRow["imgnews"];
				bRow["titleimg"] = sourceRow["titleimg"];
				bRow["topicid"] = sourceRow["topicid"];
				bRow["userid"] = sourceRow["userid"];
				bRow["summary"] = sourceRow["summary"];
				bRow["highlight"] = sourceRow["highlight"];
				bRow["permitgroups"] = sourceRow["permitgroups"];
				myDataset.Tables["article_nc"].Rows.Add(bRow);

			}
			myAdapter.Update(myDataset,"article_nc");
			// Clear empties the rows of both tables but keeps them in the DataSet; later fills use
			// new table names, so they do not collide.
			myDataset.Clear();

			// The delete comes only after the rows have been written to article_nc, and dropping
			// isshow relies on every row that used it being gone.
			myCommand.CommandText = "delete from article where isshow=0";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table article drop isshow";
			myCommand.ExecuteNonQuery();

			//建立表upload
			str = "create table upload (";
			// Each row links one uploaded file path to an id in article or in article_nc, with the
			// other id column left at 0.
			str += "id int identity(1,1) not null constraint PK_upload primary key, ";
			str += "path nvarchar(255) null, ";
			str += "articleid int null default 0, ";
			str += "articleid_nc int null default 0 )";

			myCommand.CommandText = str;
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "create index articleid on upload (articleid asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index articleid_nc  on upload (articleid_nc asc)";
			myCommand.ExecuteNonQuery();

			string[] files;
			// GetFiles lists only the top level of the upload folder; files in subfolders are
			// neither checked nor deleted.
			files=System.IO.Directory.GetFiles(Server.MapPath(myConst.UploadPath));

			foreach(string d in files)
			{
				// The file's site-relative path, in the same form the searches below expect to
				// find in titleimg or in content; for an upload path of upload and a file a.jpg
				// this is upload/a.jpg.
				string strTemp = myConst.UploadPath+"/" + Path.GetFileName(d);
				bool haveFind=false;
				int articleID=0;
				int articleIDnc=0;
				// Four lookups run in a fixed order: article.titleimg exact match, article.content
				// substring, article_nc.titleimg, and article_nc.content. The first hit sets
				// haveFind and skips the remaining ones.
				myCommand.CommandText = "select top 1 articleid from article where titleimg=? ";
				// OleDb binds parameters by position to the ? marker, so the @path name plays no
				// part; clearing first matters because the command object is reused.
				myCommand.Parameters.Clear();
				myCommand.Parameters.AddWithValue("@path", strTemp);
				myReader = myCommand.ExecuteReader();
				if (myReader.Read())
				{
					articleID = (int)myReader["articleid"];
					haveFind=true;
				}
				myReader.Close();

				if(!haveFind)
				{
					// The pattern wraps the path in % on both sides, so any content that embeds
					// the path anywhere, for example in an img tag, counts as a reference.
					myCommand.CommandText = "select top 1 articleid from article where content like ? ";
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@path", "%" + strTemp + "%");
					myReader = myCommand.ExecuteReader();
					if (myReader.Read())
					{
						articleID = (int)myReader["articleid"];
						haveFind=true;
					}
					myReader.Close();		
				}

				if(!haveFind)
				{
					myCommand.CommandText = "select top 1 articleid from article_nc where titleimg=? ";
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@path", strTemp);
					myReader = myCommand.ExecuteReader();
					if (myReader.Read())
					{
						articleIDnc = (int)myReader["articleid"];
						haveFind=true;
					}
					myReader.Close();
				}

				if(!haveFind)
				{
					myCommand.CommandText = "select top 1 articleid from article_nc where content like ? ";
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@path", "%" + strTemp + "%");
					myReader = myCommand.ExecuteReader();
					if (myReader.Read())
					{
						articleIDnc = (int)myReader["articleid"];
						haveFind=true;
					}
					myReader.Close();		
				}

				// A file that none of the four lookups matched is removed from disk.
				if(!haveFind)
				{
					File.Delete(d);
				}
				else if(articleID>0 || articleIDnc>0)
				{
					// articleID has precedence, but only one of the two ids can be set, since the
					// article_nc lookups run only when the article lookups found nothing. The id
					// is an int and goes into the SQL as text, while the path is bound as a
					// parameter.
					if(articleID>0)
						myCommand.CommandText = "insert into upload (path, articleid) values (?, " + articleID + ")";
					else
						myCommand.CommandText = "insert into upload (path, articleid_nc) values (?, " + articleIDnc + ")";
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@path", strTemp);
					myCommand.ExecuteNonQuery();				
				}

			}//上传 目录
			// Leaves no leftover parameter on the shared command for the statements that follow,
			// which have no ? marker.
			myCommand.Parameters.Clear();

			str = "create table style (";
			str += "id int identity(1,1) not null constraint PK_style primary key, ";
			str += "name nvarchar(50) null, ";
			str += "isdefault bit null default 0, ";
			str += "css nvarchar(255) null, ";
			str += "picnew1 nvarchar(255) null, ";
			str += "picnew2 nvarchar(255) null, ";
			str += "picnew3 nvarchar(255) null, ";
			str += "picbullet nvarchar(255) null, ";
			str += "picNavBullet nvarchar(255) null, ";
			str += "picVclassBullet nvarchar(255) null, ";
			str += "picLock nvarchar(255) null, ";
			str += "picImg nvarchar(255) null, ";
			str += "picFlash nvarchar(255) null, ";
			str += "picDown nvarchar(255) null, ";
			str += "picHeadline nvarchar(255) null, ";
			str += "picMore nvarchar(255) null, ";
			str += "picNavSeparator nvarchar(255) null )";

			myCommand.CommandText = str;
			myCommand.ExecuteNonQuery();


			// Reads the empty new style table for its schema, and RefreshSchema makes the
			// builder's INSERT target style.
			myCommand.CommandText = "select * from style";
			myBuilder.RefreshSchema();
			myAdapter.Fill(myDataset,"style");

			DataRow aRow;

			// Six style rows are added. Only the second has isdefault set to 1, which makes it the
			// single default style. In every row, the new, lock, img, flash, down and headline
			// images point to style/default, and the bullets, more and separator images point to
			// the style's own folder.
			aRow = myDataset.Tables["style"].NewRow();
			aRow["name"] = "新闻.Net";
			aRow["isdefault"] = 0;
			aRow["css"] = "style/default/style.css";
			aRow["picnew1"] = "style/default/new1.gif";
			aRow["picnew2"] = "style/default/new2.gif";
			aRow["picnew3"] = "style/default/new3.gif";
			aRow["picbullet"] = "style/default/bullet.gif";
			aRow["picnavbullet"] = "style/default/bullet1.gif";
			aRow["picVclassbullet"] = "style/default/bullet2.gif";
			aRow["piclock"] = "style/default/lock.gif";
			aRow["picimg"] = "style/default/img.gif";
			aRow["picflash"] = "style/default/flash.gif";
			aRow["picdown"] = "style/default/down.gif";
			aRow["picHeadline"] = "style/default/headline.gif";
			aRow["picMore"] = "style/default/more.gif";
			aRow["picNavSeparator"] = "style/default/navSeparator.gif";
			myDataset.Tables["style"].Rows.Add(aRow);

			aRow = myDataset.Tables["style"].NewRow();
			aRow["name"] = "新闻.Net二";
			aRow["isdefault"] = 1;
			aRow["css"] = "style/news/style.css";
			aRow["picnew1"] = "style/default/new1.gif";
			aRow["picnew2"] = "style/default/new2.gif";
			aRow["picnew3"] = "style/default/new3.gif";
			aRow["picbullet"] = "style/news/bullet.gif";
			aRow["picnavbullet"] = "style/news/bullet1.gif";
			aRow["picVclassbullet"] = "style/news/bullet2.gif";
			aRow["piclock"] = "style/default/lock.gif";
			aRow["picimg"] = "style/default/img.gif";
			aRow["picflash"] = "style/default/flash.gif";
			aRow["picdown"] = "style/default/down.gif";
			aRow["picHeadline"] = "style/default/headline.gif";
			aRow["picMore"] = "style/news/more.gif";
			aRow["picNavSeparator"] = "style/news/navbar_Separator.gif";
			myDataset.Tables["style"].Rows.Add(aRow);

			aRow = myDataset.Tables["style"].NewRow();
			aRow["name"] = "金属";
			aRow["isdefault"] = 0;
			aRow["css"] = "style/metal/style.css";
			aRow["picnew1"] = "style/default/new1.gif";
			aRow["picnew2"] = "style/default/new2.gif";
			aRow["picnew3"] = "style/default/new3.gif";
			aRow["picbullet"] = "style/metal/bullet.gif";
			aRow["picnavbullet"] = "style/metal/bullet1.gif";
			aRow["picVclassbullet"] = "style/metal/bullet2.gif";
			aRow["piclock"] = "style/default/lock.gif";
			aRow["picimg"] = "style/default/img.gif";
			aRow["picflash"] = "style/default/flash.gif";
			aRow["picdown"] = "style/default/down.gif";
			aRow["picHeadline"] = "style/default/headline.gif";
			aRow["picMore"] = "style/metal/more.gif";
			aRow["picNavSeparator"] = "style/metal/navbar_Separator.gif";
			myDataset.Tables["style"].Rows.Add(aRow);

			aRow = myDataset.Tables["style"].NewRow();
			aRow["name"] = "仿动网论坛";
			aRow["isdefault"] = 0;
			aRow["css"] = "style/dvbbs/style.css";
			aRow["picnew1"] = "style/default/new1.gif";
			aRow["picnew2"] = "style/default/new2.gif";
			aRow["picnew3"] = "style/default/new3.gif";
			aRow["picbullet"] = "style/default/bullet.gif";
			aRow["picnavbullet"] = "style/default/bullet1.gif";
			aRow["picVclassbullet"] = "style/default/bullet2.gif";
			aRow["piclock"] = "style/default/lock.gif";
			aRow["picimg"] = "style/default/img.gif";
			aRow["picflash"] = "style/default/flash.gif";
			aRow["picdown"] = "style/default/down.gif";
			aRow["picHeadline"] = "style/default/headline.gif";
			aRow["picMore"] = "style/dvbbs/more.gif";
			aRow["picNavSeparator"] = "style/dvbbs/navbar_Separator.gif";
			myDataset.Tables["style"].Rows.Add(aRow);

			aRow = myDataset.Tables["style"].NewRow();
			aRow["name"] = "仿DeskMod";
			aRow["isdefault"] = 0;
			aRow["css"] = "style/deskmod/style.css";
			aRow["picnew1"] = "style/default/new1.gif";
			aRow["picnew2"] = "style/default/new2.gif";
			aRow["picnew3"] = "style/default/new3.gif";
			aRow["picbullet"] = "style/deskmod/bullet.gif";
			aRow["picnavbullet"] = "style/deskmod/bullet1.gif";
			aRow["picVclassbullet"] = "style/deskmod/bullet2.gif";
			aRow["piclock"] = "style/default/lock.gif";
			aRow["picimg"] = "style/default/img.gif";
			aRow["picflash"] = "style/default/flash.gif";
			aRow["picdown"] = "style/default/down.gif";
			aRow["picHeadline"] = "style/default/headline.gif";
			aRow["picMore"] = "style/deskmod/more.gif";
			aRow["picNavSeparator"] = "style/deskmod/navbar_Separator.gif";
			myDataset.Tables["style"].Rows.Add(aRow);

			aRow = myDataset.Tables["style"].NewRow();
			aRow["name"] = "灰色";
			aRow["isdefault"] = 0;
			aRow["css"] = "style/gray1/style.css";
			aRow["picnew1"] = "style/default/new1.gif";
			aRow["picnew2"] = "style/default/new2.gif";
			aRow["picnew3"] = "style/default/new3.gif";
			aRow["picbullet"] = "style/gray1/bullet.gif";
			aRow["picnavbullet"] = "style/gray1/bullet1.gif";
			aRow["picVclassbullet"] = "style/gray1/bullet2.gif";
			aRow["piclock"] = "style/default/lock.gif";
			aRow["picimg"] = "style/default/img.gif";
			aRow["picflash"] = "style/default/flash.gif";
			aRow["picdown"] = "style/default/down.gif";
			aRow["picHeadline"] = "style/default/headline.gif";
			aRow["picMore"] = "style/gray1/more.gif";
			aRow["picNavSeparator"] = "style/gray1/navbar_Separator.gif";
			myDataset.Tables["style"].Rows.Add(aRow);

			// Inserts the six style rows, then removes the table from the DataSet because nothing
			// later uses it.
			myAdapter.Update(myDataset,"style");
			myDataset.Tables.Remove("style");

			//catagory表
			myCommand.CommandText = "alter table Aclass add listStyle int null default 0, newsAd text null, headAd text null, logo text null, styleid int null default 0, lastupdate datetime null default now()";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "alter table Anclass add listStyle int null default 0, newsAd text null, headAd text null, logo text null, styleid int null default 0, lastupdate datetime null default now()";
			myCommand.ExecuteNonQuery();


			// Existing category rows are set explicitly, because column defaults only apply to
			// rows inserted later. The date is embedded as text in the format of the server's
			// current culture.
			myCommand.CommandText = "update Aclass set liststyle=0, styleid=0, lastupdate='"+DateTime.Now+"' ";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "update Anclass set liststyle=0, styleid=0, lastupdate='"+DateTime.Now+"' ";
			myCommand.ExecuteNonQuery();

			//member 添加字段
			myCommand.CommandText = "alter table member add addNum int null default 0";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add qq nvarchar(20) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add icq nvarchar(20) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add msn nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add question nvarchar(255) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add answer nvarchar(255) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add male bit null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add birthday datetime null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add realname nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add country nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add province nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add city nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add phone nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add address nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add postcode nvarchar(10) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add bloodType nvarchar(2) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add job nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add edu nvarchar(100) null";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "alter table member add school nvarchar(100) null";
			myCommand.ExecuteNonQuery();

			// Every existing member gets addnum 0 and male 1.
			myCommand.CommandText = "update member set addnum=0, male=1";
			myCommand.ExecuteNonQuery();

						
			//member_nc 添加表
			str = "create table member_nc (";
			str += "id int identity(1,1) not null constraint PK_member_nc primary key, ";
			str += "name nvarchar(100) null, ";
			str += "[password] nvarchar(100) null, ";
			str += "email nvarchar(100) null, ";
			str += "groupid nvarchar(255) null, ";
			str += "remarks nvarchar(100) null, ";
			str += "addDate datetime null default now(), ";
			str += "qq nvarchar(20) null, ";
			str += "icq nvarchar(20) null, ";
			str += "msn nvarchar(100) null, ";
			str += "question nvarchar(255) null, ";
			str += "answer nvarchar(255) null, ";
			str += "male bit null, ";
			str += "birthday datetime null, ";
			str += "realname nvarchar(100) null, ";
			str += "country nvarchar(100) null, ";
			str += "province nvarchar(100) null, ";
			str += "city nvarchar(100) null, ";
			str += "phone nvarchar(100) null, ";
			str += "address nvarchar(100) null, ";
			str += "postcode nvarchar(10) null, ";
			str += "bloodType nvarchar(10) null, ";
			str += "job nvarchar(100) null, ";
			str += "edu nvarchar(100) null, ";
			str += "school nvarchar(100) null, ";
			str += "passDate datetime null, ";
			str += "activeCode nvarchar(10) null )";

			myCommand.CommandText = str;
			myCommand.ExecuteNonQuery();

			// One email index goes on member, while member_nc gets indexes on both email and name.
			myCommand.CommandText = "create index email on member (email asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index email on member_nc (email asc)";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index name on member_nc (name asc)";
			myCommand.ExecuteNonQuery();
    

			// Adds two counters to const; ncMemberNum starts at 0 because member_nc was just
			// created and is empty.
			myCommand.CommandText = "alter table const add ncMemberNum int default 0, remarkNum int default 0";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "select count(*) from remark";
			// Seeds remarkNum from the current row count of remark, so 120 remark rows give
			// remarkNum=120.
			int remarkNum = (int)myCommand.ExecuteScalar();
			myCommand.CommandText = "update const set ncMemberNum=0, remarkNum="+remarkNum;
			myCommand.ExecuteNonQuery();

			// Widens member.groupid to nvarchar(255), the same width member_nc.groupid was created
			// with.
			myCommand.CommandText = "alter table member alter column groupid nvarchar(255) null";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "alter table admin add email nvarchar(100) null";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "create index username on admin (username asc)";
			myCommand.ExecuteNonQuery();

			// The addnum index on admin is dropped and then recreated as a single ascending column
			// index.
			myCommand.CommandText = "drop index addnum on admin";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText = "create index addnum on admin (addnum asc)";
			myCommand.ExecuteNonQuery();

			// memberid and checkUserid are added to article only after the earlier copy into
			// article_nc, which is why the select used there could not name memberid.
			myCommand.CommandText = "alter table article add memberid int null default 0";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "alter table article add checkUserid int null default 0";
			myCommand.ExecuteNonQuery();

			// Existing articles get 0 in both new columns, because the column defaults do not fill
			// rows that were already there.
			myCommand.CommandText = "update article set memberid=0,checkUserid=0";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "create index checkuserid on article (checkuserid asc)";
			myCommand.ExecuteNonQuery();

			myCommand.CommandText = "create index memberid on article (memberid asc)";
			myCommand.ExecuteNonQuery();

			// Only a run with no exceptions gets here, so seeing Over means every statement above
			// completed.
			MyConnection.Close();
			Over.Visible = true;
			Readme.Visible = false;
		}
	}
}

/*
 * Upgrades an existing news site database in place when the submit button is clicked. The one
 * handler adds columns and indexes to existing tables, creates new tables, seeds style rows and
 * rewrites stored passwords and article content. It then swaps which of two HTML tables is shown.
 * A single OLE DB command is reused for every statement and is also the data adapter's select
 * command, so each change to its text also changes what the next Fill reads. Columns are added or
 * widened before the rows that need them are updated.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Article
{
	public class Dv2net : BasePage
	{
        /// <summary>
        /// Intro table shown before the upgrade; the handler hides it once every step has run.
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlTable Readme;
        /// <summary>
        /// Completion table; Page_Load hides it on every request and only the end of Submit_OnClick
        /// shows it.
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlTable Over;

		public void Page_Load(object sender, System.EventArgs e)
		{
			// This also runs on postbacks, but ASP.NET raises the button click after Load, so a
			// successful submit turns the table back on in the same request.
			Over.Visible = false;
		}

        public void Submit_OnClick(object sender, EventArgs e)
		{
			// One connection serves every statement and is closed only after the last article is
			// rewritten; an exception at any step stops all later steps and leaves the earlier
			// ones applied.
			OleDbConnection _myConn = new OleDbConnection(myConst.ConnString);
			OleDbCommand _myComm = new OleDbCommand();
			OleDbDataAdapter _myDa = new OleDbDataAdapter();
			// Once attached to the adapter, the builder generates the INSERT that Update uses
			// later to save the style rows.
			OleDbCommandBuilder _myCBd = new OleDbCommandBuilder();
			// The adapter reads through the shared command, so Fill always runs whatever text the
			// command holds at that moment.
			_myDa.SelectCommand = _myComm;
			_myCBd.DataAdapter = _myDa;
			_myComm.Connection = _myConn;
			DataSet _myDs = new DataSet();
			string _SQL;
			_myConn.Open();			
			//-------------- 自定义栏目排序、生成、更新时间、外观 ------------
			_myComm.CommandText = "alter table aclass add orderid int null default 0, "	//栏目排序
				+ "articleNum int null default 0, "	 //新闻数
				+ "imgnewsNum int null default 0,"		 //图片新闻数
				+ "topicNum int null default 0, "		 //专题数
				+ "liststyle int null default 0, "	 //列表类型
				+ "newsad text null, "	 //列表广告
				+ "headad text null, "	 //头部广告
				+ "logo text null, "	 //栏目LOGO
				+ "styleid int null default 0, "
				+ "lastupdate datetime null default now()";	 //更新时间
			// One ALTER adds all ten aclass columns; if any of them already exists the statement
			// fails and the handler stops here.
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index orderid on aclass (orderid asc)";
			_myComm.ExecuteNonQuery();
			// Sets the new columns on rows that existed before the ALTER. The timestamp is spliced
			// in as text in DateTime.Now's current-culture format, so the database must be able to
			// parse that format.
			_myComm.CommandText = "update aclass set orderid=0, articlenum=0, imgnewsnum=0, topicnum=0, liststyle=0, styleid=0, lastupdate='" + DateTime.Now + "' ";
			_myComm.ExecuteNonQuery();
			// The same pattern for anclass, with n-prefixed names for the order and count columns.
			_myComm.CommandText = "alter table anclass add norderid int null default 0 , "
				+ "narticleNum int null default 0, "
				+ "liststyle int null default 0, "
				+ "newsad text null, "
				+ "headad text null, "
				+ "logo text null, "
				+ "styleid int null default 0, "
				+ "lastupdate datetime null default now() ";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index orderid on anclass (norderid asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index classid on anclass (classid asc)";
			_myComm.ExecuteNonQuery();
			// Sets the new anclass columns on existing rows, with the same culture-formatted
			// timestamp as for aclass.
			_myComm.CommandText = "update anclass set norderid=0 ,narticleNum=0, liststyle=0, styleid=0, lastupdate='" + DateTime.Now + "' ";
			_myComm.ExecuteNonQuery();
			//------------------管理员权限-------------------------------
			_myComm.CommandText = "alter table admin add popedom nvarchar(255) null , classids nvarchar(255) null , nclassids nvarchar(255) null ,addnum int null default 0, remarks nvarchar(100) null, email nvarchar(100) null";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index addnum on admin (addnum desc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index username on admin (username asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "alter table admin alter column username nvarchar(100) null";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "alter table admin alter column [password] nvarchar(100) null";
			_myComm.ExecuteNonQuery();
			// Existing admins with flag 3 become flag 2.
			_myComm.CommandText = "update admin set flag=2 where flag=3";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "update admin set addnum=0";
			_myComm.ExecuteNonQuery();
			// Fill without a table name puts these rows in a table named Table at index 0. It
			// stays there when later Fills add style and article.
			_myComm.CommandText = "select password, id from admin";
			_myDa.Fill(_myDs);
			foreach (DataRow _myDr in _myDs.Tables[0].Rows)
			{
				// OLE DB binds ? placeholders by position, not by name, so the password value must
				// be added before the id.
				_myComm.CommandText = "update admin set [password]=? where id=?";
				_myComm.Parameters.Clear();
				// Replaces each stored password with its MD5 digest as a hex string. A DBNull
				// password fails the string cast, which throws and stops the upgrade partway.
				_myComm.Parameters.AddWithValue("@password", FormsAuthentication.HashPasswordForStoringInConfigFile((string) _myDr["password"], "MD5"));
				_myComm.Parameters.AddWithValue("@id", _myDr["id"]);
				_myComm.ExecuteNonQuery();
			}
			// Later statements have no placeholders, so the leftover parameters are removed before
			// the next statement runs.
			_myComm.Parameters.Clear();
			//---------------------新建新闻-------------------------
			_myComm.CommandText = "alter table article add isHtml bit default 0 , dayhits int null default 0 , weekhits int null default 0, "
				+ "remarkNum int null default 0, "	//评论数
				+ "headline bit null default 0, "	 //是否是头条
				+ "imgNews bit null default 0, "		//是否是图片新闻
				+ "titleimg nvarchar(100) null, "	//标题图
				+ "topicid int null default 0, "		//专题ID
				+ "userid int null default 0, "
				+ "summary nvarchar(255) null , "	//摘要
				+ "highlight bit null default 0, "
				+ "permitGroups nvarchar(255) null, "
				+ "memberid int null default 0, "	//发布会员
				+ "checkuserid int null default 0";	//审核员
			// Adds the article columns for hit counters, headline and image flags, topic link,
			// summary and member and checker ids.
			_myComm.ExecuteNonQuery();
			//下面重建若干索引
			_myComm.CommandText = "drop index articleid on article";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "drop index nclassid on article";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index classid on article (classid asc, articleid asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index nclassid on article (nclassid asc, articleid asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index imgnews on article (imgnews asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index nkey on article (nkey asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index topicid on article (topicid asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index hits on article (hits asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index dayhits on article (dayhits asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index weekhits on article (weekhits asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index headline on article (headline asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index checkuserid on article (checkuserid asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index memberid on article (memberid asc)";
			_myComm.ExecuteNonQuery();
			// Existing articles get ishtml=1 even though the column default is 0, so only rows
			// added after the upgrade start at 0.
			_myComm.CommandText = "update article set dayhits=0 ,weekhits=0, remarknum=0, topicid=0, memberid=0, checkuserid=0, userid=0, ishtml=1";
			_myComm.ExecuteNonQuery();
			//--------------------会员投稿新闻------------------------
			_SQL = "create table article_nc (";
			// article_nc has article's content columns plus the fields added above, with its own
			// identity key starting at 1.
			_SQL += "articleid int identity(1,1) not null constraint PK_article_nc primary key, ";
			_SQL += "content text null, ";
			_SQL += "title nvarchar(50) null, ";
			_SQL += "nclassid int null default 0, ";
			_SQL += "classid int null default 0, ";
			_SQL += "nkey nvarchar(50) null , ";
			_SQL += "writer nvarchar(50) null, ";
			_SQL += "writefrom nvarchar(50) null, ";
			//--- 增加下面字段
			_SQL += "isHtml bit null default 0, ";
			_SQL += "headline bit null default 0, ";
			_SQL += "imgNews bit null default 0, ";
			_SQL += "titleImg nvarchar(100) null, ";
			_SQL += "topicid int null default 0, ";
			_SQL += "userid int null default 0, ";
			_SQL += "memberid int null default 0, ";
			_SQL += "summary nvarchar(255) null, ";
			_SQL += "highlight bit null default 0, ";
			_SQL += "permitGroups nvarchar(255) null )";
			
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			//---------------------- 附件上传-------------------------------
			_SQL = "create table upload (";
			// An upload row can point at an article, through articleid, or at an article_nc row,
			// through articleid_nc; both default to 0.
			_SQL += "id int identity(1,1) not null constraint PK_upload primary key, ";
			_SQL += "path nvarchar(255) null, ";
			_SQL += "articleid int null default 0, ";
			_SQL += "articleid_nc int null default 0 )";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index articleid on upload (articleid asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index articleid_nc  on upload (articleid_nc asc)";
			_myComm.ExecuteNonQuery();
			//---------------------- 风格定义-------------------------------
			_SQL = "create table style (";
			// Each style row pairs a stylesheet path with a set of image paths.
			_SQL += "id int identity(1,1) not null constraint PK_style primary key, ";
			_SQL += "name nvarchar(50) null, ";
			_SQL += "isdefault bit null default 0, ";
			_SQL += "css nvarchar(255) null, ";
			_SQL += "picnew1 nvarchar(255) null, ";
			_SQL += "picnew2 nvarchar(255) null, ";
			_SQL += "picnew3 nvarchar(255) null, ";
			_SQL += "picbullet nvarchar(255) null, ";
			_SQL += "picNavBullet nvarchar(255) null, ";
			_SQL += "picVclassBullet nvarchar(255) null, ";
			_SQL += "picLock nvarchar(255) null, ";
			_SQL += "picImg nvarchar(255) null, ";
			_SQL += "picFlash nvarchar(255) null, ";
			_SQL += "picDown nvarchar(255) null, ";
			_SQL += "picHeadline nvarchar(255) null, ";
			_SQL += "picMore nvarchar(255) null, ";
			_SQL += "picNavSeparator nvarchar(255) null )";
			
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			// Selects from the just-created, still-empty style table, only so that Fill builds a
			// local table with its columns.
			_myComm.CommandText = "select * from style";
			// Drops any commands the builder generated from the earlier admin select, so the
			// INSERT is built for the style table.
			_myCBd.RefreshSchema();
			_myDa.Fill(_myDs, "style");
			//--------------------增加六种风格
			DataRow _myDr1;
			// Six styles are added, and only the second has isdefault=1. Names such as
			// picnavbullet still match picNavBullet, because DataTable column lookup falls back to
			// a case-insensitive match.
			_myDr1 = _myDs.Tables["style"].NewRow();
			_myDr1["name"] = "新闻.Net";
			_myDr1["isdefault"] = 0;
			_myDr1["css"] = "style/default/style.css";
			_myDr1["picnew1"] = "style/default/new1.gif";
			_myDr1["picnew2"] = "style/default/new2.gif";
			_myDr1["picnew3"] = "style/default/new3.gif";
			_myDr1["picbullet"] = "style/default/bullet.gif";
			_myDr1["picnavbullet"] = "style/default/bullet1.gif";
			_myDr1["picVclassbullet"] = "style/default/bullet2.gif";
			_myDr1["piclock"] = "style/default/lock.gif";
			_myDr1["picimg"] = "style/default/img.gif";
			_myDr1["picflash"] = "style/default/flash.gif";
			_myDr1["picdown"] = "style/default/down.gif";
			_myDr1["picHeadline"] = "style/default/headline.gif";
			_myDr1["picMore"] = "style/default/more.gif";
			_myDr1["picNavSeparator"] = "style/default/navSeparator.gif";
			_myDs.Tables["style"].Rows.Add(_myDr1);
			_myDr1 = _myDs.Tables["style"].NewRow();
			_myDr1["name"] = "新闻.Net二";
			_myDr1["isdefault"] = 1;
			_myDr1["css"] = "style/news/style.css";
			_myDr1["picnew1"] = "style/default/new1.gif";
			_myDr1["picnew2"] = "style/default/new2.gif";
			_myDr1["picnew3"] = "style/default/new3.gif";
			_myDr1["picbullet"] = "style/news/bullet.gif";
			_myDr1["picnavbullet"] = "style/news/bullet1.gif";
			_myDr1["picVclassbullet"] = "style/news/bullet2.gif";
			_myDr1["piclock"] = "style/default/lock.gif";
			_myDr1["picimg"] = "style/default/img.gif";
			_myDr1["picflash"] = "style/default/flash.gif";
			_myDr1["picdown"] = "style/default/down.gif";
			_myDr1["picHeadline"] = "style/default/headline.gif";
			_myDr1["picMore"] = "style/news/more.gif";
			_myDr1["picNavSeparator"] = "style/news/navbar_Separator.gif";
			_myDs.Tables["style"].Rows.Add(_myDr1);
			_myDr1 = _myDs.Tables["style"].NewRow();
			_myDr1["name"] = "金属";
			_myDr1["isdefault"] = 0;
			_myDr1["css"] = "style/metal/style.css";
			_myDr1["picnew1"] = "style/default/new1.gif";
			_myDr1["picnew2"] = "style/default/new2.gif";
			_myDr1["picnew3"] = "style/default/new3.gif";
			_myDr1["picbullet"] = "style/metal/bullet.gif";
			_myDr1["picnavbullet"] = "style/metal/bullet1.gif";
			_myDr1["picVclassbullet"] = "style/metal/bullet2.gif";
			_myDr1["piclock"] = "style/default/lock.gif";
			_myDr1["picimg"] = "style/default/img.gif";
			_myDr1["picflash"] = "style/default/flash.gif";
			_myDr1["picdown"] = "style/default/down.gif";
			_myDr1["picHeadline"] = "style/default/headline.gif";
			_myDr1["picMore"] = "style/metal/more.gif";
			_myDr1["picNavSeparator"] = "style/metal/navbar_Separator.gif";
			_myDs.Tables["style"].Rows.Add(_myDr1);
			_myDr1 = _myDs.Tables["style"].NewRow();
			_myDr1["name"] = "仿动网论坛";
			_myDr1["isdefault"] = 0;
			_myDr1["css"] = "style/dvbbs/style.css";
			_myDr1["picnew1"] = "style/default/new1.gif";
			_myDr1["picnew2"] = "style/default/new2.gif";
			_myDr1["picnew3"] = "style/default/new3.gif";
			_myDr1["picbullet"] = "style/default/bullet.gif";
			_myDr1["picnavbullet"] = "style/default/bullet1.gif";
			_myDr1["picVclassbullet"] = "style/default/bullet2.gif";
			_myDr1["piclock"] = "style/default/lock.gif";
			_myDr1["picimg"] = "style/default/img.gif";
			_myDr1["picflash"] = "style/default/flash.gif";
			_myDr1["picdown"] = "style/default/down.gif";
			_myDr1["picHeadline"] = "style/default/headline.gif";
			_myDr1["picMore"] = "style/dvbbs/more.gif";
			_myDr1["picNavSeparator"] = "style/dvbbs/navbar_Separator.gif";
			_myDs.Tables["style"].Rows.Add(_myDr1);
			_myDr1 = _myDs.Tables["style"].NewRow();
			_myDr1["name"] = "仿DeskMod";
			_myDr1["isdefault"] = 0;
			_myDr1["css"] = "style/deskmod/style.css";
			_myDr1["picnew1"] = "style/default/new1.gif";
			_myDr1["picnew2"] = "style/default/new2.gif";
			_myDr1["picnew3"] = "style/default/new3.gif";
			_myDr1["picbullet"] = "style/deskmod/bullet.gif";
			_myDr1["picnavbullet"] = "style/deskmod/bullet1.gif";
			_myDr1["picVclassbullet"] = "style/deskmod/bullet2.gif";
			_myDr1["piclock"] = "style/default/lock.gif";
			_myDr1["picimg"] = "style/default/img.gif";
			_myDr1["picflash"] = "style/default/flash.gif";
			_myDr1["picdown"] = "style/default/down.gif";
			_myDr1["picHeadline"] = "style/default/headline.gif";
			_myDr1["picMore"] = "style/deskmod/more.gif";
			_myDr1["picNavSeparator"] = "style/deskmod/navbar_Separator.gif";
			_myDs.Tables["style"].Rows.Add(_myDr1);
			_myDr1 = _myDs.Tables["style"].NewRow();
			_myDr1["name"] = "灰色";
			_myDr1["isdefault"] = 0;
			_myDr1["css"] = "style/gray1/style.css";
			_myDr1["picnew1"] = "style/default/new1.gif";
			_myDr1["picnew2"] = "style/default/new2.gif";
			_myDr1["picnew3"] = "style/default/new3.gif";
			_myDr1["picbullet"] = "style/gray1/bullet.gif";
			_myDr1["picnavbullet"] = "style/gray1/bullet1.gif";
			_myDr1["picVclassbullet"] = "style/gray1/bullet2.gif";
			_myDr1["piclock"] = "style/default/lock.gif";
			_myDr1["picimg"] = "style/default/img.gif";
			_myDr1["picflash"] = "style/default/flash.gif";
			_myDr1["picdown"] = "style/default/down.gif";
			_myDr1["picHeadline"] = "style/default/headline.gif";
			_myDr1["picMore"] = "style/gray1/more.gif";
			_myDr1["picNavSeparator"] = "style/gray1/navbar_Separator.gif";
			_myDs.Tables["style"].Rows.Add(_myDr1);
			// The six added rows are in the Added state, so Update sends one builder-generated
			// INSERT for each.
			_myDa.Update(_myDs, "style");
			// Discards the local style copy; the database rows are already written.
			_myDs.Tables.Remove("style");
			//------------------增加专题表格-------------------
			_SQL = "create table Atopic (";
			// Atopic gives each topic an identity id, a class link, a news count and a creation
			// time.
			_SQL += "topicid int identity(1,1) not null constraint PK_atopic primary key, ";
			_SQL += "topic nvarchar(50) null, ";
			_SQL += "classid int null default 0, ";
			_SQL += "newsNum int default 0 , ";
			_SQL += "topictime datetime default now() )";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index classid on Atopic (classid asc)";
			_myComm.ExecuteNonQuery();
			//---------------增加运行参数记录表-----------------
			_SQL = "create table const (";
			// The const table has no key and is seeded with a single row.
			_SQL += "articleNum int null default 0, ";
			_SQL += "imgNewsNum int null default 0, ";
			_SQL += "hiddenNum int null default 0, ";
			_SQL += "memberNum int null default 0 , ";
			_SQL += "ncMemberNum int default 0, ";
			_SQL += "remarkNum int default 0, ";
			_SQL += "hitDay datetime default now(), ";
			_SQL += "hitWeek datetime default now() )";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			// DateTime.Today is midnight of the current day, written as culture-formatted text;
			// the counter columns take their defaults.
			_SQL = "insert into const (hitday, hitweek) values(";
			_SQL = _SQL + "'" + DateTime.Today + "','" + DateTime.Today + "')";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			//---------------增加会员组表-----------------
			_SQL = "create table groups (";
			_SQL += "ID int identity(1,1) not null constraint PK_groups primary key, ";
			_SQL += "name nvarchar(100) null,";
			_SQL += "memberNum int default 0,";
			_SQL += "remarks nvarchar(100) null)";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			//-------------------增加会员表----------
			_SQL = "create table member (";
			// member holds registered members' profile fields; groupid is a string column, not an
			// int.
			_SQL += "ID int identity(1,1) not null constraint PK_member primary key, ";
			_SQL += "name nvarchar(100) null, ";
			_SQL += "[password] nvarchar(100) null, ";
			_SQL += "email nvarchar(100) null, ";
			_SQL += "groupid nvarchar(255) null , ";
			_SQL += "remarks nvarchar(100) null, ";
			//-------10.31新增项
			_SQL += "addnum int null default 0, ";
			_SQL += "qq nvarchar(20) null, ";
			_SQL += "icq nvarchar(20) null, ";
			_SQL += "msn nvarchar(100) null, ";
			_SQL += "question nvarchar(255) null, ";
			_SQL += "answer nvarchar(255) null, ";
			_SQL += "male bit null, ";
			_SQL += "birthday datetime null, ";
			_SQL += "realname nvarchar(100) null, ";
			_SQL += "country nvarchar(100) null, ";
			_SQL += "province nvarchar(100) null, ";
			_SQL += "city nvarchar(100) null, ";
			_SQL += "phone nvarchar(100) null, ";
			_SQL += "address nvarchar(100) null, ";
			_SQL += "postcode nvarchar(10) null, ";
			_SQL += "bloodtype nvarchar(2) null, ";
			_SQL += "job nvarchar(100) null, ";
			_SQL += "edu nvarchar(100) null, ";
			_SQL += "school nvarchar(100) null, ";
			_SQL += "addDate datetime default now() )";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "update member set addnum=0, male=1";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index name on member (name asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index email on member (email asc)";
			_myComm.ExecuteNonQuery();
			//-----------------增加会员投稿表--------------
			_SQL = "create table member_nc (";
			// member_nc mirrors member's profile fields without addnum, and adds passDate and
			// activeCode.
			_SQL += "id int identity(1,1) not null constraint PK_member_nc primary key, ";
			_SQL += "name nvarchar(100) null, ";
			_SQL += "[password] nvarchar(100) null, ";
			_SQL += "email nvarchar(100) null, ";
			_SQL += "groupid nvarchar(255) null, ";
			_SQL += "remarks nvarchar(100) null, ";
			_SQL += "addDate datetime null default now(), ";
			//----------增加以下
			_SQL += "qq nvarchar(20) null, ";
			_SQL += "icq nvarchar(20) null, ";
			_SQL += "msn nvarchar(100) null, ";
			_SQL += "question nvarchar(255) null, ";
			_SQL += "answer nvarchar(255) null, ";
			_SQL += "male bit null, ";
			_SQL += "birthday datetime null, ";
			_SQL += "realname nvarchar(100) null, ";
			_SQL += "country nvarchar(100) null, ";
			_SQL += "province nvarchar(100) null, ";
			_SQL += "city nvarchar(100) null, ";
			_SQL += "phone nvarchar(100) null, ";
			_SQL += "address nvarchar(100) null, ";
			_SQL += "postcode nvarchar(10) null, ";
			_SQL += "bloodType nvarchar(10) null, ";
			_SQL += "job nvarchar(100) null, ";
			_SQL += "edu nvarchar(100) null, ";
			_SQL += "school nvarchar(100) null, ";
			_SQL += "passDate datetime null, ";
			_SQL += "activeCode nvarchar(10) null )";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index email on member_nc (email asc)";
			_myComm.ExecuteNonQuery();
			_myComm.CommandText = "create index name on member_nc (name asc)";
			_myComm.ExecuteNonQuery();
			//------------------评论表----------------------
			_SQL = "create table remark (";
			// Each comment row stores its article id, poster name, body, face number, IP text and
			// a default timestamp.
			_SQL += "remarkid int identity(1,1) not null constraint PK_remark primary key, ";
			_SQL += "articleid int null default 0, ";
			_SQL += "username nvarchar(50) null, ";
			_SQL += "[body] nvarchar(255) null, ";
			_SQL += "face int null default 0 , ";
			_SQL += "ip nvarchar(20) null, ";
			_SQL += "dateAndTime datetime default now() )";
			_myComm.CommandText = _SQL;
			_myComm.ExecuteNonQuery();
			
			//-------------处理新闻内容---------------
			_myComm.CommandText = "select articleid, content from article";
			// Loads the id and content of every article into memory before rewriting them one by
			// one.
			_myDa.Fill(_myDs, "article");
			foreach (DataRow _myDr in _myDs.Tables["article"].Rows)
			{
				_myComm.CommandText = "update article set content=? where articleid=?";
				_myComm.Parameters.Clear();
				// Stores content in HTML-encoded form, so "<b>" becomes "&lt;b&gt;"; a DBNull
				// content becomes an empty string through ToString.
				_myComm.Parameters.AddWithValue("@content", Server.HtmlEncode(_myDr["content"].ToString()));
				_myComm.Parameters.AddWithValue("@articleid", _myDr["articleid"]);
				_myComm.ExecuteNonQuery();
			}
			// No parameters are left on the command once the rewrites are done.
			_myComm.Parameters.Clear();
			_myConn.Close();
			// Reached only when every earlier statement succeeded; the completion table replaces
			// the intro table.
			Over.Visible = true;
			Readme.Visible = false;
		}
	}
}

/*
 * Upgrades an existing OleDb database in place from an older table layout to a newer one when the
 * submit button is clicked. Submit_OnClick opens one connection and runs a fixed sequence of
 * steps. It reads the image folder from const, builds Aclass from bigclass, reworks the admin
 * columns and hashes passwords, and builds Anclass and Atopic. It then rewrites class names in
 * news to the new numeric ids, copies news into article through ConvertImg, seeds style rows,
 * recreates const, adds member, group and remark tables, and HTML-encodes the copied content. The
 * order matters because later steps read tables that earlier steps fill and then drop, and
 * ConvertImg needs the imgpath field read first.
 */
namespace Article
{
	/// <summary>
	/// Page whose two HtmlTable fields switch between the instructions and the finished message.
	/// </summary>
	public class  Hx2net :BasePage
	{

	public System.Web.UI.HtmlControls.HtmlTable Readme;
		public System.Web.UI.HtmlControls.HtmlTable Over;
        /// <summary>
        /// Folder prefix read from the old const table at the start of Submit_OnClick. It stays
        /// null if const has no row, and then ConvertImg builds paths that start directly with the
        /// article id.
        /// </summary>
        private string imgpath;
         
	/// <summary>
	/// Runs on every request, including the postback that raises Submit_OnClick. The click handler
	/// runs after Page_Load, so Over is shown only when the whole upgrade reaches its last line.
	/// </summary>
	public void Page_Load(object sender, System.EventArgs e)
		{
			Over.Visible= false;
		}

        /// <summary>
        /// Performs the full upgrade as one long chain of statements on a single open connection.
        /// It can only succeed on a database still in the old layout: the create table statements
        /// throw if their tables already exist, and the drop statements throw if their tables are
        /// gone.
        /// </summary>
        public void Submit_OnClick(object sender, System.EventArgs e)
        {
             string sql;
             // One command object is shared by the reader, the adapter and the command builder.
             // Because the adapter's SelectCommand is myCmd, setting CommandText just before each
             // Fill decides what that Fill queries.
             System.Data.OleDb.OleDbConnection myConn = new System.Data.OleDb.OleDbConnection(myConst.ConnString);
       System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand();
       System.Data.OleDb.OleDbDataReader myReader;
       System.Data.OleDb.OleDbDataAdapter myAdapter = new System.Data.OleDb.OleDbDataAdapter();
       System.Data.OleDb.OleDbCommandBuilder builder = new System.Data.OleDb.OleDbCommandBuilder();

       myAdapter.SelectCommand = myCmd;
       myCmd.Connection = myConn;
       // The builder is attached here but only used when the style rows are saved through
       // myAdapter.Update.
       builder.DataAdapter = myAdapter;

       System.Data.DataSet myDs = new System.Data.DataSet();

       myConn.Open();

       myCmd.CommandText = "select top 1 imgpath from const";
       myReader = myCmd.ExecuteReader();
       // Read before const is dropped and recreated near the end, because the new const has no
       // imgpath column.
       if(myReader.Read()) imgpath = myReader["imgpath"].ToString();
       myReader.Close();

       // Identity ids are assigned in insert order. On this fresh table, bigclass names A and B
       // become classid 1 and 2.
       sql = "create table Aclass (";
       sql += "classid int identity(1,1) not null constraint PK_aclass primary key, ";
       sql += "class nvarchar(50) null, ";
       sql += "orderid int null default 0, ";
       sql += "articleNum int default 0 , ";
       sql += "imgNewsNum int default 0 , ";
       sql += "listStyle int null default 0, ";
       sql += "newsAd text null, ";
       sql += "headAd text null, ";
       sql += "logo text null, ";
       sql += "styleid int null default 0, ";
       sql += "lastupdate datetime null default now(), ";
       sql += "topicNum int null default 0 )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index orderid on aclass (orderid asc)";
       myCmd.ExecuteNonQuery();

       // Fill loads the table under a name, the view is kept, and the table is then removed from
       // the DataSet so the same name can be filled again later. The view still refers to the
       // removed table, so its rows stay readable.
       myCmd.CommandText = "select bigclassname from bigclass";
       myAdapter.Fill(myDs,"aclass");
       System.Data.DataView dv = myDs.Tables["aclass"].DefaultView;
       myDs.Tables.Remove("aclass");

       // One insert per old big class, setting only the name. orderid therefore takes its default
       // of 0 on every row.
       for(int i = 0; i < dv.Count; i ++)
       {
        // OleDb matches "?" placeholders by position, so the list is cleared each pass and values
        // are added in placeholder order.
        myCmd.Parameters.Clear();
        myCmd.Parameters.AddWithValue("?", dv[i]["bigclassname"].ToString());
        myCmd.CommandText = "insert into aclass (class) values (?)";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();

       // dv is reloaded as a name-to-classid map. It is reused twice: to rewrite smallclass and to
       // rewrite news.
       myCmd.CommandText = "select class,classid from aclass";
       myAdapter.Fill(myDs,"aclass");
       dv = myDs.Tables["aclass"].DefaultView;
       myDs.Tables.Remove("aclass");
       
       // The old tables are dropped only after bigclass names have been copied into Aclass.
       myCmd.CommandText = "drop table bigclass";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table ad";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table allysite";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table announce";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table counters";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table friendsite";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table gstbook";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table menu";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table research";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table sitecolor";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table [user]";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "drop table usergrade";
       myCmd.ExecuteNonQuery();

       // Adds the new admin columns before any of the updates below write to them.
       myCmd.CommandText = "alter table admin add flag int null default 0, popedom nvarchar(255) null , classids nvarchar(255) null , nclassids nvarchar(255) null ,addnum int null default 0, remarks nvarchar(100) null, email nvarchar(100) null";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index addnum on admin (addnum asc)";
       myCmd.ExecuteNonQuery();
       
       // Widens password to nvarchar(100). The MD5 hex text written further down is 32 characters
       // long.
       myCmd.CommandText = "alter table admin alter column [password] nvarchar(100) null";
       myCmd.ExecuteNonQuery();
       
       // Every admin first gets flag 2, and then rows whose oskey is 'super' get flag 1. This must
       // run before oskey is dropped a few steps later.
       myCmd.CommandText = "update admin set flag=2";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "update admin set flag=1 where oskey='super'";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "update admin set addnum=0";
       myCmd.ExecuteNonQuery();
       
       // The index on oskey is dropped first because the column it covers is dropped next.
       myCmd.CommandText = "drop index oskey on admin";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "alter table admin drop oskey, loginip, logintime, logouttime, logintimes";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index username on admin (username asc)";
       myCmd.ExecuteNonQuery();
       
       // Every earlier table has been removed from myDs by now, so "admin" is the only table and
       // Tables[0] in the loop refers to it.
       myCmd.CommandText = "select password, id from admin";
       myAdapter.Fill(myDs,"admin");
       
       foreach(System.Data.DataRow dr in myDs.Tables[0].Rows)
       {
        myCmd.Parameters.Clear();
        // Replaces each stored password with its uppercase MD5 hex. The (string) cast throws if a
        // password is DBNull, which stops the run at this point.
        myCmd.Parameters.AddWithValue("?", System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile((string)dr["password"],"MD5"));
        myCmd.Parameters.AddWithValue("?", dr["id"]);
        myCmd.CommandText = "update admin set [password]=? where id=?";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();
       
       myDs.Tables.Remove("admin");

       // Same pattern as Aclass. nclassid comes from identity and classid links to Aclass.classid.
       sql = "create table Anclass (";
       sql += "nclassid int identity(1,1) not null constraint PK_anclass primary key, ";
       sql += "nclass nvarchar(50) null, ";
       sql += "classid int null default 0, ";
       sql += "norderid int default 0 , ";
       sql += "listStyle int null default 0, ";
       sql += "newsAd text null, ";
       sql += "headAd text null, ";
       sql += "logo text null, ";
       sql += "styleid int null default 0, ";
       sql += "lastupdate datetime null default now(), ";
       sql += "narticlenum int default 0 )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index orderid on anclass (norderid asc)";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "create index classid on anclass (classid asc)";
       myCmd.ExecuteNonQuery();

       // Rewrites smallclass.bigclassname from the name text to the new classid. The first
       // parameter is the new value and the second is the WHERE value. For example, a row whose
       // bigclassname is B gets the value 2.
       for(int i = 0; i < dv.Count; i ++)
       {
        myCmd.Parameters.Clear();
        myCmd.Parameters.AddWithValue("?", dv[i]["classid"]);
        myCmd.Parameters.AddWithValue("?", dv[i]["class"].ToString());
        myCmd.CommandText = "update smallclass set bigclassname=? where bigclassname=?";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();

       // After the rewrite above, bigclassname holds the classid, so it can be copied directly
       // into anclass.classid.
       myCmd.CommandText = "select bigclassname, smallclassname from smallclass";
       myAdapter.Fill(myDs,"anclass");
       System.Data.DataView dvn = myDs.Tables["anclass"].DefaultView;
       myDs.Tables.Remove("anclass");

       for(int i = 0; i < dvn.Count; i ++)
       {
        myCmd.Parameters.Clear();
        myCmd.Parameters.AddWithValue("?", dvn[i]["bigclassname"]);
        myCmd.Parameters.AddWithValue("?", dvn[i]["smallclassname"].ToString());
        myCmd.CommandText = "insert into anclass (classid,nclass) values (?,?)";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();

       // dvn is reloaded as an nclass-to-nclassid map for rewriting news further down.
       myCmd.CommandText = "select nclass, nclassid from anclass";
       myAdapter.Fill(myDs,"anclass");
       dvn = myDs.Tables["anclass"].DefaultView;
       myDs.Tables.Remove("anclass");

       myCmd.CommandText = "drop table smallclass";
       myCmd.ExecuteNonQuery();

       sql = "create table Atopic (";
       sql += "topicid int identity(1,1) not null constraint PK_atopic primary key, ";
       sql += "topic nvarchar(50) null, ";
       sql += "classid int null default 0, ";
       sql += "newsNum int default 0 , ";
       sql += "topictime datetime default now() )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index classid on Atopic (classid asc)";
       myCmd.ExecuteNonQuery();
       
       // All Aclass rows have orderid 0, so the ordering does not separate them. firstClassid is
       // whichever row the reader returns first, or 0 if Aclass is empty.
       int firstClassid;
       myCmd.CommandText = "select top 1 classid from Aclass order by orderid";
       myReader = myCmd.ExecuteReader();
       if(myReader.Read()) firstClassid = (int)myReader["classid"]; else firstClassid = 0;
       myReader.Close();

       // With no classes, no topics are copied, but special is still dropped below.
       if(firstClassid > 0)
       {
        myCmd.CommandText = "select specialname from special";
        // Each old special name becomes an Atopic row under that first class. Its topicid is later
        // matched to news by the topic name.
        myAdapter.Fill(myDs,"topic");
        foreach(System.Data.DataRow dr in myDs.Tables["topic"].Rows)
        {
         myCmd.Parameters.Clear();
         myCmd.Parameters.AddWithValue("?", dr["specialname"].ToString());
         myCmd.Parameters.AddWithValue("?", firstClassid);
         sql = "insert into Atopic (topic, classid) values(?,?)";
         myCmd.CommandText = sql;
         myCmd.ExecuteNonQuery();
        }
        myCmd.Parameters.Clear();
        myDs.Tables.Remove("topic");
       }

       myCmd.CommandText = "drop table special";
       myCmd.ExecuteNonQuery();

       // Created empty. Nothing in this method copies rows into article_nc.
       sql = "create table article_nc (";
       sql += "articleid int identity(1,1) not null constraint PK_article_nc primary key, ";
       sql += "content text null, ";
       sql += "title nvarchar(50) null, ";
       sql += "nclassid int null default 0, ";
       sql += "classid int null default 0, ";
       sql += "nkey nvarchar(50) null , ";
       sql += "writer nvarchar(50) null, ";
       sql += "writefrom nvarchar(50) null, ";
       sql += "isHtml bit null default 0, ";
       sql += "headline bit null default 0, ";
       sql += "imgNews bit null default 0, ";
       sql += "titleImg nvarchar(100) null, ";
       sql += "topicid int null default 0, ";
       sql += "userid int null default 0, ";
       sql += "memberid int null default 0, ";
       sql += "summary nvarchar(255) null, ";
       sql += "highlight bit null default 0, ";
       sql += "permitGroups nvarchar(255) null )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       // Target of the news copy below. The indexes that follow cover the columns used for
       // filtering and ordering.
       sql = "create table article (";
       sql += "articleid int identity(1,1) not null constraint PK_article primary key, ";
       sql += "content text null, ";
       sql += "title nvarchar(50) null, ";
       sql += "nclassid int null default 0, ";
       sql += "classid int null default 0, ";
       sql += "nkey nvarchar(50) null , ";
       sql += "hits int null default 0, ";
       sql += "dateandtime datetime null default now(), ";
       sql += "writer nvarchar(50) null, ";
       sql += "writefrom nvarchar(50) null, ";
       sql += "isHtml bit null default 0, ";
       sql += "dayHits int null default 0, ";
       sql += "weekHits int null default 0, ";
       sql += "remarkNum int null default 0, ";
       sql += "headline bit null default 0, ";
       sql += "imgNews bit null default 0, ";
       sql += "titleImg nvarchar(100) null, ";
       sql += "topicid int null default 0, ";
       sql += "userid int null default 0, ";
       sql += "summary nvarchar(255) null, ";
       sql += "highlight bit null default 0, ";
       sql += "memberid int null default 0, ";
       sql += "checkUserid int null default 0, ";
       sql += "permitGroups nvarchar(255) null )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index classid on article (classid asc, articleid asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index nclassid on article (nclassid asc, articleid asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index imgnews on article (imgnews asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index nkey on article (nkey asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index topicid on article (topicid asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index checkuserid on article (checkuserid asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index memberid on article (memberid asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index hits on article (hits asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index dayhits on article (dayhits asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index weekhits on article (weekhits asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index headline on article (headline asc)";
       myCmd.ExecuteNonQuery();

       // Rewrites news.bigclassname from the class name to the classid, the same way smallclass
       // was rewritten.
       for(int i = 0; i < dv.Count; i ++)
       {
        myCmd.Parameters.Clear();
        myCmd.Parameters.AddWithValue("?", dv[i]["classid"]);
        myCmd.Parameters.AddWithValue("?", dv[i]["class"].ToString());
        myCmd.CommandText = "update news set bigclassname=? where bigclassname=?";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();

       // Each small class name is replaced by its nclassid. When two small classes share a name,
       // the earlier row in dvn takes every matching news row, because those rows no longer hold
       // the name when the later row runs.
       for(int i = 0; i < dvn.Count; i ++)
       {
        myCmd.Parameters.Clear();
        myCmd.Parameters.AddWithValue("?", dvn[i]["nclassid"]);
        myCmd.Parameters.AddWithValue("?", dvn[i]["nclass"].ToString());
        myCmd.CommandText = "update news set smallclassname=? where smallclassname=?";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();


       // Created empty, with an index on each article id column.
       sql = "create table upload (";
       sql += "id int identity(1,1) not null constraint PK_upload primary key, ";
       sql += "path nvarchar(255) null, ";
       sql += "articleid int null default 0, ";
       sql += "articleid_nc int null default 0 )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index articleid on upload (articleid asc)";
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index articleid_nc  on upload (articleid_nc asc)";
       myCmd.ExecuteNonQuery();

       // The left join looks up the topicid by matching the topic name to news.specialname.
       // topicid is null when a news row has no matching topic.
       myCmd.CommandText = "select newsid, bigclassname, smallclassname, title, author, original, updatetime, content, about, click, checked, image, focusnews, atopic.topicid from news left join Atopic on Atopic.topic=news.specialname";
       myAdapter.Fill(myDs,"article");
       string content;
       int imgcount;
       foreach(System.Data.DataRow dr in myDs.Tables["article"].Rows)
       {
        content = dr["content"].ToString();
        // image holds how many [[imageN]] markers ConvertImg should try to resolve. int.Parse
        // throws if the value is empty or not a number.
        imgcount = int.Parse(dr["image"].ToString());
        content = ConvertImg(content,imgcount,int.Parse(dr["newsid"].ToString()));
        myCmd.Parameters.Clear();
        // The SQL is built column by column. A null column becomes a literal null with no
        // parameter, so the placeholder count follows the branches taken. For example, with author
        // and about null, the values are ?,?,?,?,null,?,?,null,?,1,h,? and take eight parameters.
        sql = "insert into article (title, content, classid, nclassid, writer, writefrom, dateandtime, nkey, hits, ishtml, headline, topicid) values(";
        sql = sql + "?,";
        myCmd.Parameters.AddWithValue("?", dr["title"].ToString());
        sql = sql + "?,";
        myCmd.Parameters.AddWithValue("?", content);
        sql = sql + "?,";
        myCmd.Parameters.AddWithValue("?", dr["bigclassname"]);
        sql = sql + "?,";
        myCmd.Parameters.AddWithValue("?", dr["smallclassname"]);
        if(System.Convert.IsDBNull(dr["author"])) sql = sql + "null,";
        else
        {
         sql = sql + "?,";
         myCmd.Parameters.AddWithValue("?", dr["author"].ToString());
        }
        if(System.Convert.IsDBNull(dr["original"])) sql = sql + "null,";
        else
        {
         sql = sql + "?,";
         myCmd.Parameters.AddWithValue("?", dr["original"].ToString());
        }
        sql = sql + "?,";
        myCmd.Parameters.AddWithValue("?", dr["updatetime"]);
        if(System.Convert.IsDBNull(dr["about"])) sql = sql + "null,";
        else
        {
         sql = sql + "?,";
         myCmd.Parameters.AddWithValue("?", dr["about"].ToString());
        }
        sql = sql + "?,";
        myCmd.Parameters.AddWithValue("?", dr["click"]);
        // ishtml is always 1, because ConvertImg may have put img or embed markup into the
        // content.
        sql = sql + "1,";
        // focusnews becomes headline as a literal 1 or 0. The (bool) cast throws if the value is
        // DBNull.
        if((bool)dr["focusnews"]) sql = sql + "1,";
        else sql = sql + "0,";
        // News rows with no matching topic get topicid 0, the same as the column default.
        if(System.Convert.IsDBNull(dr["topicid"])) sql = sql + "0)";
        else
        {
         sql = sql + "?)";
         myCmd.Parameters.AddWithValue("?", dr["topicid"]);
        }
        myCmd.CommandText = sql;
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();
       myDs.Tables.Remove("article");

       // news is dropped only after every row has been copied into article.
       myCmd.CommandText = "drop table news";
       myCmd.ExecuteNonQuery();

       sql = "create table style (";
       sql += "id int identity(1,1) not null constraint PK_style primary key, ";
       sql += "name nvarchar(50) null, ";
       sql += "isdefault bit null default 0, ";
       sql += "css nvarchar(255) null, ";
       sql += "picnew1 nvarchar(255) null, ";
       sql += "picnew2 nvarchar(255) null, ";
       sql += "picnew3 nvarchar(255) null, ";
       sql += "picbullet nvarchar(255) null, ";
       sql += "picNavBullet nvarchar(255) null, ";
       sql += "picVclassBullet nvarchar(255) null, ";
       sql += "picLock nvarchar(255) null, ";
       sql += "picImg nvarchar(255) null, ";
       sql += "picFlash nvarchar(255) null, ";
       sql += "picDown nvarchar(255) null, ";
       sql += "picHeadline nvarchar(255) null, ";
       sql += "picMore nvarchar(255) null, ";
       sql += "picNavSeparator nvarchar(255) null )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       // RefreshSchema makes the builder derive its insert command again from this select. Fill
       // then loads the empty style table together with its column schema.
       myCmd.CommandText = "select * from style";
       builder.RefreshSchema();
       myAdapter.Fill(myDs,"style");
       System.Data.DataRow styleRow;

       // Six style rows are built in memory. Only the second one has isdefault 1.
       styleRow = myDs.Tables["style"].NewRow();
       styleRow["name"] = "新闻.Net";
       styleRow["isdefault"] = 0;
       styleRow["css"] = "style/default/style.css";
       styleRow["picnew1"] = "style/default/new1.gif";
       styleRow["picnew2"] = "style/default/new2.gif";
       styleRow["picnew3"] = "style/default/new3.gif";
       styleRow["picbullet"] = "style/default/bullet.gif";
       styleRow["picnavbullet"] = "style/default/bullet1.gif";
       styleRow["picVclassbullet"] = "style/default/bullet2.gif";
       styleRow["piclock"] = "style/default/lock.gif";
       styleRow["picimg"] = "style/default/img.gif";
       styleRow["picflash"] = "style/default/flash.gif";
       styleRow["picdown"] = "style/default/down.gif";
       styleRow["picHeadline"] = "style/default/headline.gif";
       styleRow["picMore"] = "style/default/more.gif";
       styleRow["picNavSeparator"] = "style/default/navSeparator.gif";
       myDs.Tables["style"].Rows.Add(styleRow);

       styleRow = myDs.Tables["style"].NewRow();
       styleRow["name"] = "新闻.Net二";
       styleRow["isdefault"] = 1;
       styleRow["css"] = "style/news/style.css";
       styleRow["picnew1"] = "style/default/new1.gif";
       styleRow["picnew2"] = "style/default/new2.gif";
       styleRow["picnew3"] = "style/default/new3.gif";
       styleRow["picbullet"] = "style/news/bullet.gif";
       styleRow["picnavbullet"] = "style/news/bullet1.gif";
       styleRow["picVclassbullet"] = "style/news/bullet2.gif";
       styleRow["piclock"] = "style/default/lock.gif";
       styleRow["picimg"] = "style/default/img.gif";
       styleRow["picflash"] = "style/default/flash.gif";
       styleRow["picdown"] = "style/default/down.gif";
       styleRow["picHeadline"] = "style/default/headline.gif";
       styleRow["picMore"] = "style/news/more.gif";
       styleRow["picNavSeparator"] = "style/news/navbar_Separator.gif";
       myDs.Tables["style"].Rows.Add(styleRow);

       styleRow = myDs.Tables["style"].NewRow();
       styleRow["name"] = "金属";
       styleRow["isdefault"] = 0;
       styleRow["css"] = "style/metal/style.css";
       styleRow["picnew1"] = "style/default/new1.gif";
       styleRow["picnew2"] = "style/default/new2.gif";
       styleRow["picnew3"] = "style/default/new3.gif";
       styleRow["picbullet"] = "style/metal/bullet.gif";
       styleRow["picnavbullet"] = "style/metal/bullet1.gif";
       styleRow["picVclassbullet"] = "style/metal/bullet2.gif";
       styleRow["piclock"] = "style/default/lock.gif";
       styleRow["picimg"] = "style/default/img.gif";
       styleRow["picflash"] = "style/default/flash.gif";
       styleRow["picdown"] = "style/default/down.gif";
       styleRow["picHeadline"] = "style/default/headline.gif";
       styleRow["picMore"] = "style/metal/more.gif";
       styleRow["picNavSeparator"] = "style/metal/navbar_Separator.gif";
       myDs.Tables["style"].Rows.Add(styleRow);

       styleRow = myDs.Tables["style"].NewRow();
       styleRow["name"] = "仿动网论坛";
       styleRow["isdefault"] = 0;
       styleRow["css"] = "style/dvbbs/style.css";
       styleRow["picnew1"] = "style/default/new1.gif";
       styleRow["picnew2"] = "style/default/new2.gif";
       styleRow["picnew3"] = "style/default/new3.gif";
       styleRow["picbullet"] = "style/default/bullet.gif";
       styleRow["picnavbullet"] = "style/default/bullet1.gif";
       styleRow["picVclassbullet"] = "style/default/bullet2.gif";
       styleRow["piclock"] = "style/default/lock.gif";
       styleRow["picimg"] = "style/default/img.gif";
       styleRow["picflash"] = "style/default/flash.gif";
       styleRow["picdown"] = "style/default/down.gif";
       styleRow["picHeadline"] = "style/default/headline.gif";
       styleRow["picMore"] = "style/dvbbs/more.gif";
       styleRow["picNavSeparator"] = "style/dvbbs/navbar_Separator.gif";
       myDs.Tables["style"].Rows.Add(styleRow);

       styleRow = myDs.Tables["style"].NewRow();
       styleRow["name"] = "仿DeskMod";
       styleRow["isdefault"] = 0;
       styleRow["css"] = "style/deskmod/style.css";
       styleRow["picnew1"] = "style/default/new1.gif";
       styleRow["picnew2"] = "style/default/new2.gif";
       styleRow["picnew3"] = "style/default/new3.gif";
       styleRow["picbullet"] = "style/deskmod/bullet.gif";
       styleRow["picnavbullet"] = "style/deskmod/bullet1.gif";
       styleRow["picVclassbullet"] = "style/deskmod/bullet2.gif";
       styleRow["piclock"] = "style/default/lock.gif";
       styleRow["picimg"] = "style/default/img.gif";
       styleRow["picflash"] = "style/default/flash.gif";
       styleRow["picdown"] = "style/default/down.gif";
       styleRow["picHeadline"] = "style/default/headline.gif";
       styleRow["picMore"] = "style/deskmod/more.gif";
       styleRow["picNavSeparator"] = "style/deskmod/navbar_Separator.gif";
       myDs.Tables["style"].Rows.Add(styleRow);

       styleRow = myDs.Tables["style"].NewRow();
       styleRow["name"] = "灰色";
       styleRow["isdefault"] = 0;
       styleRow["css"] = "style/gray1/style.css";
       styleRow["picnew1"] = "style/default/new1.gif";
       styleRow["picnew2"] = "style/default/new2.gif";
       styleRow["picnew3"] = "style/default/new3.gif";
       styleRow["picbullet"] = "style/gray1/bullet.gif";
       styleRow["picnavbullet"] = "style/gray1/bullet1.gif";
       styleRow["picVclassbullet"] = "style/gray1/bullet2.gif";
       styleRow["piclock"] = "style/default/lock.gif";
       styleRow["picimg"] = "style/default/img.gif";
       styleRow["picflash"] = "style/default/flash.gif";
       styleRow["picdown"] = "style/default/down.gif";
       styleRow["picHeadline"] = "style/default/headline.gif";
       styleRow["picMore"] = "style/gray1/more.gif";
       styleRow["picNavSeparator"] = "style/gray1/navbar_Separator.gif";
       myDs.Tables["style"].Rows.Add(styleRow);

       // Update sends one insert per added row, using the command the builder generated.
       myAdapter.Update(myDs,"style");
       myDs.Tables.Remove("style");

       // The old const is replaced by a table with counter and date columns. imgpath was already
       // read at the start.
       myCmd.CommandText = "drop table const";
       myCmd.ExecuteNonQuery();

       sql = "create table const (";
       sql += "articleNum int null default 0, ";
       sql += "imgNewsNum int null default 0, ";
       sql += "hiddenNum int null default 0, ";
       sql += "memberNum int null default 0 , ";
       sql += "ncMemberNum int default 0, ";
       sql += "remarkNum int default 0, ";
       sql += "hitDay datetime default now(), ";
       sql += "hitWeek datetime default now() )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       // Seeds the single const row, with today's date in both hitday and hitweek.
       sql = "insert into const ( hitday, hitweek) values(";
       sql = sql + "?,?)";
       myCmd.Parameters.Clear();
       myCmd.Parameters.AddWithValue("?", System.DateTime.Today);
       myCmd.Parameters.AddWithValue("?", System.DateTime.Today);
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();
       myCmd.Parameters.Clear();

       sql = "create table groups (";
       sql += "ID int identity(1,1) not null constraint PK_groups primary key, ";
       sql += "name nvarchar(100) null,";
       sql += "memberNum int default 0,";
       sql += "remarks nvarchar(100) null)";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       // Created empty, with indexes on name and email.
       sql = "create table member (";
       sql += "ID int identity(1,1) not null constraint PK_member primary key, ";
       sql += "name nvarchar(100) null, ";
       sql += "[password] nvarchar(100) null, ";
       sql += "email nvarchar(100) null, ";
       sql += "groupid nvarchar(255) null , ";
       sql += "remarks nvarchar(100) null, ";
       sql += "addNum int null default 0, ";
       sql += "qq nvarchar(20) null, ";
       sql += "icq nvarchar(20) null, ";
       sql += "msn nvarchar(100) null, ";
       sql += "question nvarchar(255) null, ";
       sql += "answer nvarchar(255) null, ";
       sql += "male bit null, ";
       sql += "birthday datetime null, ";
       sql += "realname nvarchar(100) null, ";
       sql += "country nvarchar(100) null, ";
       sql += "province nvarchar(100) null, ";
       sql += "city nvarchar(100) null, ";
       sql += "phone nvarchar(100) null, ";
       sql += "address nvarchar(100) null, ";
       sql += "postcode nvarchar(10) null, ";
       sql += "bloodType nvarchar(2) null, ";
       sql += "job nvarchar(100) null, ";
       sql += "edu nvarchar(100) null, ";
       sql += "school nvarchar(100) null, ";
       sql += "addDate datetime default now() )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       myCmd.CommandText = "create index name on member (name)";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "create index email on member (email asc)";
       myCmd.ExecuteNonQuery();

       // Same layout as member, plus passDate and activeCode, also created empty.
       sql = "create table member_nc (";
       sql += "id int identity(1,1) not null constraint PK_member_nc primary key, ";
       sql += "name nvarchar(100) null, ";
       sql += "[password] nvarchar(100) null, ";
       sql += "email nvarchar(100) null, ";
       sql += "groupid nvarchar(255) null, ";
       sql += "remarks nvarchar(100) null, ";
       sql += "addDate datetime null default now(), ";
       sql += "qq nvarchar(20) null, ";
       sql += "icq nvarchar(20) null, ";
       sql += "msn nvarchar(100) null, ";
       sql += "question nvarchar(255) null, ";
       sql += "answer nvarchar(255) null, ";
       sql += "male bit null, ";
       sql += "birthday datetime null, ";
       sql += "realname nvarchar(100) null, ";
       sql += "country nvarchar(100) null, ";
       sql += "province nvarchar(100) null, ";
       sql += "city nvarchar(100) null, ";
       sql += "phone nvarchar(100) null, ";
       sql += "address nvarchar(100) null, ";
       sql += "postcode nvarchar(10) null, ";
       sql += "bloodType nvarchar(10) null, ";
       sql += "job nvarchar(100) null, ";
       sql += "edu nvarchar(100) null, ";
       sql += "school nvarchar(100) null, ";
       sql += "passDate datetime null, ";
       sql += "activeCode nvarchar(10) null )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "create index email on member_nc (email asc)";
       myCmd.ExecuteNonQuery();
       
       myCmd.CommandText = "create index name on member_nc (name asc)";
       myCmd.ExecuteNonQuery();

       // Created empty.
       sql = "create table remark (";
       sql += "remarkid int identity(1,1) not null constraint PK_remark primary key, ";
       sql += "articleid int null default 0, ";
       sql += "username nvarchar(50) null, ";
       sql += "[body] nvarchar(255) null, ";
       sql += "face int null default 0 , ";
       sql += "ip nvarchar(20) null, ";
       sql += "dateAndTime datetime default now() )";
       myCmd.CommandText = sql;
       myCmd.ExecuteNonQuery();

       // The article table holds only the rows just copied from news, so this pass encodes all of
       // them. It also encodes the tags added by ConvertImg. For example, <img src=... is stored
       // as &lt;img src=....
       myCmd.CommandText = "select articleid, content from article";
       myAdapter.Fill(myDs,"article");
       foreach(System.Data.DataRow dr in myDs.Tables["article"].Rows)
       {
        myCmd.Parameters.Clear();
        myCmd.Parameters.AddWithValue("?", Server.HtmlEncode(dr["content"].ToString()));
        myCmd.Parameters.AddWithValue("?", dr["articleid"]);
        myCmd.CommandText = "update article set content=? where articleid=?";
        myCmd.ExecuteNonQuery();
       }
       myCmd.Parameters.Clear();

       // The connection is closed only on this path. If a statement throws, the method leaves
       // before reaching this line.
       myConn.Close();

       // Shows the finished message and hides the instructions once every step has run.
       Over.Visible= true;
       Readme.Visible = false;
        }

        /// <summary>
        /// Replaces the markers [[image1]] through [[imageN]] with markup for the first file found
        /// with the extension jpg, gif, png, bmp or swf. Each file path is imgpath plus the article
        /// id, a dash and the marker number. For example, with imgpath "pic/", id 15 and num 2, it
        /// checks pic/15-1.jpg and so on, and [[image1]] becomes an img tag pointing at that file.
        /// </summary>
        private string ConvertImg(string content, int num, int id)
        {
            // When num is zero or negative, the content is returned untouched, so the alignment
            // markers below are left in place too.
            if(num <= 0) return content;
            else
            {
                string rnum,path;
                for(int i = 1; i <= num; i++)
                {
                    // A marker with no matching file under any of the five extensions stays in the
                    // text unchanged.
                    rnum = "[[image" + i + "]]";
                    path = imgpath + id + "-" + i;
                    // Server.MapPath resolves the relative path against the current request's
                    // folder, so the files are looked for relative to this page.
                    if(System.IO.File.Exists(Server.MapPath(path + ".jpg")))
                        content = content.Replace(rnum, "<img src=" + path + ".jpg style='display:block;text-align:center'>");
                    else if(System.IO.File.Exists(Server.MapPath(path + ".gif")))
                        content = content.Replace(rnum, "<img src=" + path + ".gif style='display:block;text-align:center'>");
                    else if(System.IO.File.Exists(Server.MapPath(path + ".png")))
                        content = content.Replace(rnum, "<img src=" + path + ".png style='display:block;text-align:center'>");
                    else if(System.IO.File.Exists(Server.MapPath(path + ".bmp")))
                        content = content.Replace(rnum, "<img src=" + path + ".bmp style='display:block;text-align:center'>");
                    else if(System.IO.File.Exists(Server.MapPath(path + ".swf")))
                        content = content.Replace(rnum,"<table align=center border=0><tr><td><embed src=" + path + ".swf pluginspage='http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash' type='application/x-shockwave-flash' width=400 height=300></embed></td></tr></table>");
                }
                // The alignment markers are removed without replacement, so aligned text loses its
                // alignment. This only happens when num is above zero.
                content = content.Replace("[[left]]","");
                content = content.Replace("[[/left]]","");
                content = content.Replace("[[center]]","");
                content = content.Replace("[[/center]]","");
                content = content.Replace("[[right]]","");
                content = content.Replace("[[/right]]","");
                return content;
            }
        }
	}
}

/*
 * An admin settings page that loads the site configuration from the XML file config.cs into form
 * controls and writes the edited values back. Page_Load rebuilds myConst and lang on every
 * request, and only a user whose Class is 1 sees the page. On the first request it fills the style
 * and template lists from the database, then copies the stored settings into the controls.
 * setConst rereads the same XML, overwrites its first row from the form, and stores the default
 * style and templates in the database. It then saves the XML with a charset declaration and
 * refreshes the cached configuration. myCommand, myAdapter, myConst and lang come from BasePage
 * and are shared by every method here.
 */
namespace  Article.Admin{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Web.UI.WebControls;
	using Talradex.Users;
	using Talradex.Consts;
	using System.IO;
	using System.Text;

	using System.Xml;
	public class Config : BasePage
	{
		public Label myLabel;

		public TextBox pageSize;
		public TextBox uploadPath;
		public TextBox uploadType;
		public TextBox uploadSize;
		public TextBox sqlConn;
		public TextBox smtpServer;
		public TextBox siteName; 
		public TextBox siteUrl;
		public TextBox siteEmail;
		public TextBox remarkInterval;
		public TextBox remarkHide;
		public TextBox dateFormat;

		public DropDownList picAlign; 
		public DropDownList showHits;
		public DropDownList showNew;
		public DropDownList openNews;
		public DropDownList listStyle;
		public DropDownList memberCheck;
		public DropDownList memberRegStop;
		public DropDownList memberRegVerifyMail;
		public DropDownList anyoneCanAdd;
		public DropDownList remarkMemberOnly;
		
		public DropDownList templateIndex;
		public DropDownList templateList;
		public DropDownList templateShow;
		public DropDownList styleID;

		public TextBox newsAd;
		public TextBox headAd; 
		public TextBox logo;
		public TextBox footer;
		public TextBox memberStatement;
		public TextBox memberRegStopWords;
		
		public TextBox bindNum;

		
		void Page_Load(Object sender, EventArgs e)
		{
			// ReadFile, WriteFile and the save error message depend on myConst.Charset and lang,
			// so both are rebuilt before any other step, postbacks included.
			myConst = new MyConst(MapPath(""));
			lang = GetLanguage("admin_config.aspx");
			Users _user=NewUser();
			if (_user.Class!=1) 
				Page.Visible=false;
			else if (!Page.IsPostBack) 
			{
					BindStyleID();
					// BindListStyle must run before getConst, because getConst selects a listStyle
					// item by matching its value, and an empty list would match nothing.
					BindListStyle();
					BindTemplate();
					getConst();
			}
		}

		/// <summary>
		/// Fills styleID from the style table, then filters the same view to isdefault=1 and
		/// selects the item whose id equals the first matching row. For example, rows (A,3,0) and
		/// (B,7,1) select index 1. With no default row the list keeps its initial selection.
		/// </summary>
		void BindStyleID()
		{
			DataSet ds = new DataSet();
			myCommand.CommandText = "select name,id,isdefault from style";
			myAdapter.Fill(ds,"style");
			styleID.DataSource = ds.Tables[0].DefaultView;
			styleID.DataTextField = "name";
			styleID.DataValueField = "id";
			styleID.DataBind();
			//设置默认主题
			DataView dv = ds.Tables[0].DefaultView;
			dv.AllowDelete=true;
			dv.RowFilter="isdefault=1";
			if(dv.Count>0){
				for(int i=0;i<styleID.Items.Count;i++)
					if(Int32.Parse(styleID.Items[i].Value)==(int)dv[0]["id"])
						{styleID.SelectedIndex=i;break;}
			}
		}

		void BindListStyle()
		{
			listStyle.DataSource = DTlistStyle;
			listStyle.DataTextField = "name";
			listStyle.DataValueField = "id";
			listStyle.DataBind();
		}
		/// <summary>
		/// Each atemplate row goes into one of three lists according to tSort, and rows with any
		/// other tSort are skipped. Rows flagged tDefault are marked selected, so the stored
		/// defaults show as the initial choices.
		/// </summary>
		void BindTemplate()
		{
			DataSet ds = new DataSet();
			myCommand.CommandText = "select templateid, tname, tSort, tDefault from atemplate";
			myAdapter.Fill(ds,"template");
			for(int i=0;i<ds.Tables["template"].Rows.Count;i++)
			{
				DataRow dr=ds.Tables["template"].Rows[i];
				ListItem li=new ListItem(dr["tname"].ToString(),dr["templateid"].ToString());
				if((bool)dr["tDefault"]) li.Selected=true;
				switch (dr["tSort"].ToString())
				{
					case "index" :templateIndex.Items.Add(li);break;
					case "list" :templateList.Items.Add(li);break;
					case "show" :templateShow.Items.Add(li);break;
				}
			}
		}

		/// <summary>
		/// The first row of the first table in config.cs holds every setting as a column. Text
		/// boxes take the values directly. Each drop-down selects the first item whose value
		/// matches the stored string, and if nothing matches it stays as bound. The member
		/// statement is read from its own file and is empty if that file is missing.
		/// </summary>
		void getConst()
		{
			DataSet ds=new DataSet("dvnews");
			ds.ReadXml(MapPath("config.cs"));
			DataTable dt=ds.Tables[0];
			pageSize.Text=dt.Rows[0]["pagesize"].ToString();
			uploadPath.Text=dt.Rows[0]["uploadpath"].ToString();
			uploadType.Text=dt.Rows[0]["uploadtype"].ToString();
			uploadSize.Text=dt.Rows[0]["uploadsize"].ToString();
			smtpServer.Text=dt.Rows[0]["smtpServer"].ToString();
			remarkInterval.Text=dt.Rows[0]["remarkInterval"].ToString();
			remarkHide.Text=dt.Rows[0]["remarkHide"].ToString();
			siteName.Text=dt.Rows[0]["siteName"].ToString();
			siteUrl.Text=dt.Rows[0]["siteUrl"].ToString();
			siteEmail.Text=dt.Rows[0]["siteEmail"].ToString();
			newsAd.Text=dt.Rows[0]["newsAd"].ToString();
			logo.Text=dt.Rows[0]["siteLogo"].ToString();
			headAd.Text=dt.Rows[0]["headAd"].ToString();		
			footer.Text=dt.Rows[0]["footer"].ToString();
			dateFormat.Text=dt.Rows[0]["dateFormat"].ToString();
			bindNum.Text=dt.Rows[0]["bindNum"].ToString();
			memberRegStopWords.Text=dt.Rows[0]["memberRegStopWords"].ToString();
			memberStatement.Text=ReadFile("inc/member_reg_statement.inc");
			
			for(int i=0;i<picAlign.Items.Count;i++)
				if(picAlign.Items[i].Value==dt.Rows[0]["picalign"].ToString())
					{picAlign.SelectedIndex=i;break;}
			for(int i=0;i<showHits.Items.Count;i++)
				if(showHits.Items[i].Value==dt.Rows[0]["showhits"].ToString())
					{showHits.SelectedIndex=i;break;}
			for(int i=0;i<listStyle.Items.Count;i++)
				if(listStyle.Items[i].Value==dt.Rows[0]["liststyle"].ToString())
					{listStyle.SelectedIndex=i;break;}
			for(int i=0;i<showNew.Items.Count;i++)
				if(showNew.Items[i].Value==dt.Rows[0]["showNew"].ToString())
					{showNew.SelectedIndex=i;break;}
			for(int i=0;i<openNews.Items.Count;i++)
				if(openNews.Items[i].Value==dt.Rows[0]["openNews"].ToString())
					{openNews.SelectedIndex=i;break;}
			for(int i=0;i<memberCheck.Items.Count;i++)
				if(memberCheck.Items[i].Value==dt.Rows[0]["memberCheck"].ToString())
					{memberCheck.SelectedIndex=i;break;}
			for(int i=0;i<memberRegStop.Items.Count;i++)
				if(memberRegStop.Items[i].Value==dt.Rows[0]["memberRegStop"].ToString())
					{memberRegStop.SelectedIndex=i;break;}
			for(int i=0;i<memberRegVerifyMail.Items.Count;i++)
				if(memberRegVerifyMail.Items[i].Value==dt.Rows[0]["memberRegVerifyMail"].ToString())
					{memberRegVerifyMail.SelectedIndex=i;break;}
			for(int i=0;i<remarkMemberOnly.Items.Count;i++)
				if(remarkMemberOnly.Items[i].Value==dt.Rows[0]["remarkMemberOnly"].ToString())
					{remarkMemberOnly.SelectedIndex=i;break;}
			for(int i=0;i<anyoneCanAdd.Items.Count;i++)
				if(anyoneCanAdd.Items[i].Value==dt.Rows[0]["anyoneCanAdd"].ToString())
					{anyoneCanAdd.SelectedIndex=i;break;}

			this.sqlConn.Text=dt.Rows[0]["sqlConn"].ToString();			
		}

		/// <summary>
		/// The file is reread rather than rebuilt, so columns that have no control on the form,
		/// such as charset, survive the save unchanged.
		/// </summary>
		public void setConst(object sender, EventArgs e)
		{
			DataSet ds=new DataSet("dvnews");
			ds.ReadXml(MapPath("config.cs"));
			DataTable dt=ds.Tables[0];
			dt.Rows[0]["pagesize"]=pageSize.Text;
			dt.Rows[0]["uploadpath"]=uploadPath.Text;
			dt.Rows[0]["smtpServer"]=smtpServer.Text;
			dt.Rows[0]["picalign"]=picAlign.SelectedItem.Value;
			dt.Rows[0]["sqlConn"]=sqlConn.Text;
			dt.Rows[0]["uploadtype"]=uploadType.Text;
			dt.Rows[0]["uploadsize"]=uploadSize.Text;
			dt.Rows[0]["showhits"]=showHits.SelectedItem.Value;
			dt.Rows[0]["showNew"]=showNew.SelectedItem.Value;
			dt.Rows[0]["remarkInterval"]=remarkInterval.Text;
			dt.Rows[0]["remarkHide"]=remarkHide.Text;
			dt.Rows[0]["siteName"]=siteName.Text;
			dt.Rows[0]["siteEmail"]=siteEmail.Text;
			dt.Rows[0]["siteUrl"]=siteUrl.Text;
			dt.Rows[0]["openNews"]=openNews.SelectedItem.Value;
			dt.Rows[0]["liststyle"]=listStyle.SelectedItem.Value;
			dt.Rows[0]["newsAd"]=newsAd.Text;
			dt.Rows[0]["siteLogo"]=logo.Text;
			dt.Rows[0]["headAd"]=headAd.Text;		
			dt.Rows[0]["footer"]=footer.Text;
			dt.Rows[0]["dateFormat"]=dateFormat.Text;
			dt.Rows[0]["memberCheck"]=memberCheck.SelectedItem.Value;
			dt.Rows[0]["memberRegStop"]=memberRegStop.SelectedItem.Value;
			dt.Rows[0]["memberRegStopWords"]=memberRegStopWords.Text;
			dt.Rows[0]["memberRegVerifyMail"]=memberRegVerifyMail.SelectedItem.Value;
			dt.Rows[0]["remarkMemberOnly"]=remarkMemberOnly.SelectedItem.Value;
			dt.Rows[0]["anyoneCanAdd"]=anyoneCanAdd.SelectedItem.Value;
			dt.Rows[0]["bindNum"]=bindNum.Text;

			//更新会员协议
			WriteFile("inc/member_reg_statement.inc",memberStatement.Text);
			
			// Clearing every style and then setting one keeps exactly one default when the chosen
			// id exists. If nothing is selected, the stored defaults are left alone.
			if(styleID.SelectedIndex>-1)
			{
				//将所有主题改为非默认
				myCommand.CommandText="update style set isdefault=0";
				myCommand.ExecuteNonQuery();
				//设置默认主题
				myCommand.CommandText = "update style set isdefault=1 where id=" + Int32.Parse(styleID.SelectedItem.Value);
				myCommand.ExecuteNonQuery();
			}

			// The same clear-then-set step marks the three chosen templates as default.
			// Int32.Parse lets only integers into the SQL text.
			myCommand.CommandText="update aTemplate set tDefault=0";
			myCommand.ExecuteNonQuery();
			myCommand.CommandText="update aTemplate set tDefault=1 where templateid in (" + Int32.Parse(templateIndex.SelectedItem.Value)
				+","+Int32.Parse(templateList.SelectedItem.Value)+","+Int32.Parse(templateShow.SelectedItem.Value)+")";
			myCommand.ExecuteNonQuery();

			ds.EnforceConstraints = false;
			XmlDataDocument xmldata=new XmlDataDocument(ds);
			XmlDeclaration xmldecl;
			// The declaration uses the charset column from the same row, so the saved file names
			// the encoding that ReadFile and WriteFile use for the site's files.
			xmldecl = xmldata.CreateXmlDeclaration("1.0",dt.Rows[0]["charset"].ToString(),null);
			XmlElement root=xmldata.DocumentElement;
			xmldata.InsertBefore(xmldecl, root);
			// The cache entry depends on config.cs, so later edits to the file evict it. Any
			// failure in this block only shows the localized alert, while the database updates and
			// the statement file written above stay in place.
			try
			{
				xmldata.Save(MapPath("config.cs"));
				myConst=new MyConst(MapPath(""));
				Cache.Insert(CacheName.Const,myConst,new System.Web.Caching.CacheDependency(Server.MapPath("config.cs")));
				ClearCache("const");
			}
			catch
			{
				myLabel.Text = "<script>alert('"+lang["cant_write_file"]+"');</script>";
			}		
		}
		/// <summary>
		/// Handler for a form event that empties the cache through BasePage's ClearCache, called
		/// with no argument.
		/// </summary>
		public void clearCache(object sender, EventArgs e)
		{
			ClearCache();		
		}
		//读取文件
		public string ReadFile(string path)
		{
			// An empty path or a missing file yields an empty string. Otherwise the whole file is
			// decoded with the configured charset.
			if(path=="") return "";
			string charset=myConst.Charset;
			path=Server.MapPath(path);
			if(!File.Exists(path))
				return "";
			string s="";
			StreamReader streamReader=new StreamReader(path, Encoding.GetEncoding(charset));
			s=streamReader.ReadToEnd();
			streamReader.Close();
			return s;
		}
		//写入文件
		public void WriteFile(string path,string txt)
		{
			// An empty path writes nothing. Otherwise the file is created or fully overwritten,
			// since append is false, using the configured charset.
			if(path=="") return;
			string charset=myConst.Charset;
			path=Server.MapPath(path);			
			StreamWriter streamwriter = new StreamWriter(path, false, Encoding.GetEncoding(charset));
			streamwriter.Write(txt);
			streamwriter.Close();
		}
	}
}

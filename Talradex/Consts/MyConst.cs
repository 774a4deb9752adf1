/*
 * Loads site settings from an XML file named config.cs in a given folder into a settings object,
 * and builds a Jet OLE DB connection string from the folder and the configured database file name.
 * A settings object can also be built empty or copied from another one. CacheName supplies fixed
 * cache key strings and a page count, and NewsStyle is a plain record of style and image names.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Talradex.Consts
{
	public sealed class MyConst
	{
		public readonly string UserID								= "Free for personal and non-commercial use";
		public readonly bool SqlVersion								= false;
		private string _copyright									= "<a href='http://www.newsportal.example/' title='-----------------------------------------    << &#13;&#10; &#21160;&#32593;&#26032;&#38395;.Net（Asp.net + C#）&#13;&#10;---------------------&#13;&#10; Version: 2.5 free version &#13;&#10; For personal and non-commercial use! &#13;&#10;--------------------- &#13;&#10;-----------------------------------------    <<'>DvNews 2.5</a>";
		public readonly string UploadPath;
		public readonly string UploadType;
		public readonly int UploadSize;
		public readonly string ImgAlign;
		public readonly int PageSize;
		public readonly string ConnString;
		public readonly int CacheTime;
		public readonly bool ShowHits;
		public readonly string SmtpServer;
		public readonly string DatabaseName;
		public readonly bool ShowNew;
		public readonly bool OpenNews;
		public readonly string SiteName;
		public readonly string SiteUrl;
		public readonly string SiteEmail;
		public readonly string Footer;
		public readonly int RemarkInterval;
		public readonly string RemarkHide;
		public readonly string DateFormat;
		public readonly string Charset;
		public readonly string MemberRegStopWords;
		public readonly bool MemberRegStop;
		public readonly bool MemberCheck;
		public readonly bool MemberRegVerifyMail;
		public readonly bool RemarkMemberOnly;
		public readonly bool AnyoneCanAdd;
		public readonly string LanguageFile;

		/// <summary>
		/// Unlike the readonly fields above, these can be changed after construction, so a copy
		/// made with the copying constructor can have them altered without touching its source.
		/// </summary>
		public int ListStyle;
		public string NewsAd;
		public string HeadAd;
		public string Logo;
		public int StyleID;
		public int BindNum;

		/// <summary>
		/// Every value comes from the first row of the first table in the XML file. A missing
		/// table, row or column makes the indexing throw. Boolean columns must hold text that
		/// Convert.ToBoolean accepts, such as "true" or "False", and integer columns must hold
		/// numeric text, or Convert throws.
		/// </summary>
		public MyConst(string path)
		{
			DataSet ds=new DataSet("动网文章"); 
			ds.ReadXml(path+"\\config.cs");
			DataTable dt=ds.Tables[0]; 
			PageSize=Convert.ToInt32(dt.Rows[0]["pagesize"]);
			UploadPath=dt.Rows[0]["uploadpath"].ToString();
			UploadType=dt.Rows[0]["uploadtype"].ToString();
			UploadSize=Convert.ToInt32(dt.Rows[0]["uploadsize"]);
			ImgAlign=dt.Rows[0]["picalign"].ToString();
			ShowHits=Convert.ToBoolean(dt.Rows[0]["showhits"]);
			SmtpServer=dt.Rows[0]["smtpServer"].ToString();
			// CacheTime and StyleID are set here and not read from the file.
			CacheTime=60;
			DatabaseName=dt.Rows[0]["dbname"].ToString();
			ShowNew=Convert.ToBoolean(dt.Rows[0]["showNew"]);
			OpenNews=Convert.ToBoolean(dt.Rows[0]["openNews"]);
			SiteName=dt.Rows[0]["siteName"].ToString();
			SiteUrl=dt.Rows[0]["siteUrl"].ToString();
			SiteEmail=dt.Rows[0]["siteEmail"].ToString();
			ListStyle=Convert.ToInt32(dt.Rows[0]["liststyle"]);
			NewsAd=dt.Rows[0]["newsAd"].ToString();
			HeadAd=dt.Rows[0]["headAd"].ToString();
			Logo=dt.Rows[0]["siteLogo"].ToString();
			Footer=dt.Rows[0]["footer"].ToString();
			RemarkInterval=Convert.ToInt32(dt.Rows[0]["remarkInterval"]);
			RemarkHide=dt.Rows[0]["remarkHide"].ToString();
			DateFormat=dt.Rows[0]["dateFormat"].ToString();
			Charset=dt.Rows[0]["charset"].ToString();
			MemberRegStop=Convert.ToBoolean(dt.Rows[0]["memberRegStop"]);
			MemberRegStopWords=dt.Rows[0]["memberRegStopWords"].ToString();
			MemberCheck=Convert.ToBoolean(dt.Rows[0]["memberCheck"]);
			MemberRegVerifyMail=Convert.ToBoolean(dt.Rows[0]["memberRegVerifyMail"]);
			RemarkMemberOnly=Convert.ToBoolean(dt.Rows[0]["remarkMemberOnly"]);
			BindNum=Convert.ToInt32(dt.Rows[0]["bindNum"]);
			AnyoneCanAdd=Convert.ToBoolean(dt.Rows[0]["anyoneCanAdd"]);
			LanguageFile=dt.Rows[0]["languageFile"].ToString();
			StyleID=0;
			// DatabaseName must already be set when this runs, so this line has to stay after the
			// dbname read.
			ConnString = "provider=Microsoft.Jet.OLEDB.4.0; Data Source="+path+"/"+DatabaseName;
		}
		/// <summary>
		/// Leaves every field at its default (null, 0 or false) except UserID, SqlVersion and
		/// _copyright, which keep their initializer values.
		/// </summary>
		public MyConst() {}
		/// <summary>
		/// Copies each settable field one by one. UserID, SqlVersion and _copyright are not copied,
		/// but field initializers give them the same values in every instance. Any field added to
		/// the class must also be added here, or copies will hold its default value.
		/// </summary>
		public MyConst(MyConst src)
		{
			PageSize=src.PageSize;
			UploadPath=src.UploadPath;
			UploadType=src.UploadType;
			UploadSize=src.UploadSize;
			ImgAlign=src.ImgAlign;
			ShowHits=src.ShowHits;
			SmtpServer=src.SmtpServer;
			CacheTime=src.CacheTime;
			DatabaseName=src.DatabaseName;
			ShowNew=src.ShowNew;
			OpenNews=src.OpenNews;
			RemarkInterval=src.RemarkInterval;
			RemarkHide=src.RemarkHide;
			SiteName=src.SiteName;
			SiteUrl=src.SiteUrl;
			SiteEmail=src.SiteEmail;
			ListStyle=src.ListStyle;
			NewsAd=src.NewsAd;
			HeadAd=src.HeadAd;
			Logo=src.Logo;
			Footer=src.Footer;
			StyleID=src.StyleID;
			ConnString=src.ConnString;
			DateFormat=src.DateFormat;
			Charset=src.Charset;
			MemberRegStop=src.MemberRegStop;
			MemberRegStopWords=src.MemberRegStopWords;
			MemberCheck=src.MemberCheck;
			MemberRegVerifyMail=src.MemberRegVerifyMail;
			RemarkMemberOnly=src.RemarkMemberOnly;
			AnyoneCanAdd=src.AnyoneCanAdd;
			BindNum=src.BindNum;
			LanguageFile=src.LanguageFile;
		}
		public string Copyright
		{get {return _copyright;}}
	}

	/// <summary>
	/// Its static string key names and CachePages are used without an instance. Some key texts
	/// differ from the member names: HotMinHits maps to "newsHotMinId".
	/// </summary>
	public struct CacheName
	{
		public static readonly string Const				     = "newsConst";
		public static readonly string Class			             = "newsClass";
		public static readonly string Style			             = "newsStyle";
		public static readonly string Template          		 = "newsTemplate";
		public static readonly string SearchBar		             = "newsSearchBar";
		public static readonly string ImgIndex			         = "newsImgIndex";
		public static readonly string NewMinID		             = "newsNewMinId";
		public static readonly string HotMinHits	             = "newsHotMinId";
		public static readonly string HotDayMinHits              = "newsHotDayMinId";
		public static readonly string HotWeekMinHits			 = "newsHotWeekMinId";
		public static readonly string HeadlineMinID              = "newsHeadlineMinId";
		public static readonly string LastUpdate		         = "newsLastUpdate";
		public static readonly string ClassLastUpdate	         = "newsClassLastUpdate";
		public static readonly string ChildIDs					 = "newsChildIDs";
		public static readonly string TemplateFile		         = "newsTemplateFile";
		public static readonly string Language                   = "newsLanguage";
		public static readonly int	  CachePages		         = 2;
	}

	/// <summary>
	/// This is a value type made only of string fields, so assigning one variable to another copies
	/// every field.
	/// </summary>
	public struct NewsStyle
	{
		public string Name;
		public string Css;
		public string PicNew1;
		public string PicNew2;
		public string PicNew3;
		public string PicBullet;
		public string PicNavBullet;
		public string PicVclassClose;
		public string PicVclassOpen;
		public string PicLock;
		public string PicImg;
		public string PicHeadline;
		public string PicMore;
		public string PicNavSeparator;
		public string PicVclassBullet;
		public string PicFlash;
		public string PicDown;
	}
}

/*
 * Base class for the admin pages. Page_Init builds a MyConst from the application's physical path,
 * wires one OleDb connection, command, adapter and command builder together, opens the connection,
 * loads the current user from a cookie, and loads the default display style; Page_Unload closes
 * that connection. Derived pages reuse the open connection and the shared myCommand, so they
 * depend on Page_Init having run first. GetLanguage merges a named section of an XML language file
 * over its "base" section. ClearCache drops cache entries by topic and sometimes stamps
 * Aclass.lastupdate.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.OleDb;
using Talradex.Consts;
using Talradex.Users;



namespace Article.Admin
{
	public class BasePage:System.Web.UI.Page
	{
		public MyConst myConst;
		public Users user;
		public Hashtable lang;
		public NewsStyle style=new NewsStyle();
		protected DataTable DTlistStyle=new DataTable("listStyle");
		protected Hashtable HTlistStyle=new Hashtable();
		public OleDbConnection myConnection =new OleDbConnection() ;
		public OleDbDataAdapter myAdapter=new OleDbDataAdapter();
		public OleDbCommand myCommand=new OleDbCommand();
		public OleDbCommandBuilder myCB=new OleDbCommandBuilder();
		public OleDbDataReader myReader;


		/// <summary>
		/// The order matters: the command and adapter are bound to the connection before it opens,
		/// and NewUser and InitStyle both need myConst. InitStyle also runs after Open and
		/// overwrites myCommand.CommandText, so derived pages must set their own query text
		/// afterwards.
		/// </summary>
		public void Page_Init(object sender, System.EventArgs e) 
		{
			myConst = new MyConst(Request.MapPath(""));

			myAdapter.SelectCommand=myCommand ;
			myConnection.ConnectionString=myConst.ConnString;
			myCommand.Connection=myConnection;
			myCB.DataAdapter=myAdapter;
			InitDTlistStyle();

			myConnection.Open() ;
			user=NewUser();

			InitStyle();

			Response.Write("<!----------------------------------------------\n\n");
			Response.Write("          Powered by News.net (新闻.net)\n");
			Response.Write("          http://www.newssite.example/\n\n");
			Response.Write("-------------------------------------------------->");
		}

		/// <summary>
		/// Builds a fixed three-row lookup of list display names to ids, and mirrors it in
		/// HTlistStyle keyed by name, so "Table" maps to "2". Hashtable.Add and Columns.Add throw
		/// on duplicates, so this can run only once per instance.
		/// </summary>
		protected void InitDTlistStyle()
		{
			DataColumn dc=new DataColumn("name");
			dc.DataType=Type.GetType("System.String");
			DTlistStyle.Columns.Add(dc);
			dc=new DataColumn("id");
			dc.DataType=Type.GetType("System.String");
			DTlistStyle.Columns.Add(dc);

			DataRow dr=DTlistStyle.NewRow();
			dr["name"]="List";
			dr["id"]="1";
			DTlistStyle.Rows.Add(dr);

			dr=DTlistStyle.NewRow();
			dr["name"]="Table";
			dr["id"]="2";
			DTlistStyle.Rows.Add(dr);

			dr=DTlistStyle.NewRow();
			dr["name"]="Summary";
			dr["id"]="3";
			DTlistStyle.Rows.Add(dr);
			foreach(DataRow row in DTlistStyle.Rows) HTlistStyle.Add(row["name"],row["id"]);
		}

		protected void InitStyle(){InitStyle(0);}
		/// <summary>
		/// A styleid below 1, including the 0 passed by the parameterless overload, selects the row
		/// with isdefault=1. Otherwise the filter becomes, for example, "id=4" for InitStyle(4).
		/// Only the first matching row is used, and if none matches, style keeps its current
		/// values.
		/// </summary>
		protected void InitStyle(int styleid)
		{
			DataTable dt=DTstyle();
			DataView dv=new DataView(dt);
			if(styleid<1)
				dv.RowFilter="isdefault=1";
			else
				dv.RowFilter="id="+styleid;
			if(dv.Count>0)
			{
				style.Name=dv[0]["name"].ToString();
				style.Css=dv[0]["css"].ToString();
				style.PicNew1=dv[0]["PicNew1"].ToString();
				style.PicNew2=dv[0]["PicNew2"].ToString();
				style.PicNew3=dv[0]["PicNew3"].ToString();
				style.PicBullet=dv[0]["PicBullet"].ToString();
				style.PicNavBullet=dv[0]["PicNavBullet"].ToString();
				style.PicVclassClose=dv[0]["PicVclassClose"].ToString();
				style.PicVclassOpen=dv[0]["PicVclassOpen"].ToString();
				style.PicLock=dv[0]["PicLock"].ToString();
				style.PicImg=dv[0]["PicImg"].ToString();
				style.PicHeadline=dv[0]["PicHeadline"].ToString();
				style.PicMore=dv[0]["PicMore"].ToString();
				style.PicNavSeparator=dv[0]["PicNavSeparator"].ToString();
				style.PicVclassBullet=dv[0]["PicVclassBullet"].ToString();
				style.PicFlash=dv[0]["PicFlash"].ToString();
				style.PicDown=dv[0]["PicDown"].ToString();
			}
		}
		/// <summary>
		/// Fills the whole style table through the shared myCommand and adapter, replacing any
		/// earlier CommandText, and returns a detached copy of that table.
		/// </summary>
		private DataTable DTstyle()
		{
			DataTable dt;
			DataSet ds = new DataSet() ;
			myCommand.CommandText = "select * from style " ;
			myAdapter.Fill(ds,"style");
			dt=ds.Tables[0].Copy();
			ds.Clear();
			return dt;
		}

		/// <summary>
		/// Closes the connection opened in Page_Init, after all derived-page work for the request.
		/// </summary>
		public void Page_Unload(object sender,System.EventArgs e) 
		{
			myConnection.Close();	
		}

		//页面因无权限而隐藏(Page.Visible=false)或按钮已禁用时，不执行其回发事件
		protected override void RaisePostBackEvent(IPostBackEventHandler sourceControl, string eventArgument)
		{
			// A control that is not a WebControl, such as an HTML control, has no Enabled
			// property, so only page visibility is checked for it.
			if (Visible && (!(sourceControl is WebControl) || ((WebControl)sourceControl).Enabled))
				base.RaisePostBackEvent(sourceControl, eventArgument);
		}

		/// <summary>
		/// Takes the username and password subkeys from the "news_admin" cookie. A missing cookie
		/// or a missing subkey becomes an empty string, so Users always receives non-null strings.
		/// </summary>
		protected Users NewUser()
		{
			string username="";
			string password="";
			HttpCookie hc_user=Request.Cookies["news_admin"];
			if(hc_user!=null)
			{
				username=hc_user["username"];
				password=hc_user["password"];
			}
			if(username==null){username="";}
			if(password==null){password="";}
			Users user=new Users(username,password,myConst.ConnString);
			return (user);
		}

		/// <summary>
		/// The requested section's columns are added first, and then "base" columns only where the
		/// key is not already present, so section values override base values. If the section has
		/// "title" and base has "title" and "ok", the result takes "title" from the section and
		/// "ok" from base. Each table is read only when it has exactly one row.
		/// </summary>
		public Hashtable GetLanguage(string tableName)
		{
			Hashtable lang=new Hashtable();
			DataSet ds=new DataSet();
			ds.ReadXml(Server.MapPath(myConst.LanguageFile)); 

			DataTable dt;
			dt=ds.Tables[tableName];
			if(dt.Rows.Count==1)
			{
				DataRow dr=dt.Rows[0];
				for(int i=0;i<dt.Columns.Count;i++)
				{
					lang.Add(dt.Columns[i].ColumnName,dr[i]);
				}
			}

			dt=ds.Tables["base"];
			if(dt.Rows.Count==1)
			{
				DataRow dr=dt.Rows[0];
				for(int i=0;i<dt.Columns.Count;i++)
				{
					string key=dt.Columns[i].ColumnName;
					if (!lang.Contains(key))
					{
						lang.Add(key,dr[i]);
					}
				}
			}
			return (lang);
		}

		protected void ClearCache(){ClearCache("");}
		/// <summary>
		/// The empty string from the overload, and any unrecognised topic, fall to default, which
		/// clears every listed key. "const" and default set lastupdate on every Aclass row to the
		/// current time as a string. Parameters are cleared before and after that update so the
		/// shared myCommand is left without parameters.
		/// </summary>
		protected void ClearCache(string where)
		{
			switch(where)
			{
				case "const":
				{
					Cache.Remove(CacheName.Const);
					Cache.Remove(CacheName.Style);
					Cache.Remove(CacheName.Template);
					myCommand.CommandText="update Aclass set lastupdate=? " ;
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@lastupdate",System.DateTime.Now.ToString());
					myCommand.ExecuteNonQuery();
					myCommand.Parameters.Clear();
					Cache.Remove(CacheName.Class);
				}
					break;
				case "article":
				{
					Cache.Remove(CacheName.Class);
					Cache.Remove(CacheName.ImgIndex);
					Cache.Remove(CacheName.LastUpdate);
					Cache.Remove(CacheName.ClassLastUpdate);
				}
					break;
				case "class":
				{
					Cache.Remove(CacheName.Class);
					Cache.Remove(CacheName.ImgIndex);
					Cache.Remove(CacheName.Style);
					Cache.Remove(CacheName.Template);
					Cache.Remove(CacheName.LastUpdate);
					Cache.Remove(CacheName.NewMinID);
					Cache.Remove(CacheName.HotMinHits);
					Cache.Remove(CacheName.HotDayMinHits);
					Cache.Remove(CacheName.HotWeekMinHits);
					Cache.Remove(CacheName.ClassLastUpdate);
					Cache.Remove(CacheName.ChildIDs);
					Cache.Remove(CacheName.TemplateFile);
					Cache.Remove(CacheName.SearchBar);
				}
					break;
				case "style":
					Cache.Remove(CacheName.Style);
					break;
				case "template":
					Cache.Remove(CacheName.Template);
					break;
				default:
				{
					Cache.Remove(CacheName.Const);
					myCommand.CommandText="update Aclass set lastupdate=? " ;
					myCommand.Parameters.Clear();
					myCommand.Parameters.AddWithValue("@lastupdate",System.DateTime.Now.ToString());
					myCommand.ExecuteNonQuery();
					myCommand.Parameters.Clear();
					Cache.Remove(CacheName.Class);
					Cache.Remove(CacheName.ImgIndex);
					Cache.Remove(CacheName.Style);
					Cache.Remove(CacheName.Template);
					Cache.Remove(CacheName.LastUpdate);
					Cache.Remove(CacheName.NewMinID);
					Cache.Remove(CacheName.HotMinHits);
					Cache.Remove(CacheName.HotDayMinHits);
					Cache.Remove(CacheName.HotWeekMinHits);
					Cache.Remove(CacheName.ClassLastUpdate);
					Cache.Remove(CacheName.ChildIDs);
					Cache.Remove(CacheName.TemplateFile);
					Cache.Remove(CacheName.SearchBar);
				}
					break;
			}
		}

	}
}

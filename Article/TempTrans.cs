/*
 * Chooses the template page that renders the current request and executes it. Trans asks TransFile
 * for a file name by type ("index", "list" or "show") and by the page's classID. TransFile first
 * looks in a cached Hashtable keyed by type plus class id. On a miss it resolves the name from the
 * template rows of DTtemplate and the class rows of DTclass. An empty name makes Trans write a "No
 * Template File" message instead of executing a page.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Data;

namespace Article
{
	public class TempTrans : BasePage
	{

		/// <summary>
		/// Returns the cached template table if there is one, otherwise it queries the templates
		/// that are a default or are referenced by a class's cTempid or newsTempid.
		/// </summary>
		private DataTable DTtemplate()
		{
			// 查询所有模板
			DataSet ds = new DataSet();
			DataTable myDT = (DataTable)Cache[Talradex.Consts.CacheName.Template];
			if (myDT == null)
			{
				myCommand.CommandText = "select templateid, tsort, tFile, tDefault from aTemplate where tDefault<>0 or templateid in (select cTempid from Aclass) or templateid in (select newsTempid from Aclass)";
				ConnOpen();
				myAdapter.Fill(ds, "template");
				// Copy makes a table that stays filled after ds.Clear empties the DataSet.
				myDT = ds.Tables["template"].Copy();
				ds.Clear();	// DT释放
				return myDT;
			}
			else
				return myDT;
		}

		private string TransFile ( string type, int classid )
		{
			// 根据模板类型和分类查询相应模板
			Hashtable ht = (Hashtable)Cache[Talradex.Consts.CacheName.TemplateFile];	// 模板指引缓存表
			// The key joins type and id, for example "list" and 5 give "list5".
			string htname = type + classid.ToString();
			int myTempID;
			string fileName = "";
			DataTable dtemplate, dt;
			DataView dv_tpl, dv;
			if ( ht==null )
				ht = new Hashtable();
			// A previously stored empty file name also counts as a hit, so the lookup is not
			// repeated.
			if ( ht.Contains(htname) )	// 若已有缓存里有该模板文件则返回
			{
				return ht[htname].ToString();
			}
			else
			{
				dtemplate = DTtemplate();
				dv_tpl = new DataView(dtemplate);
				dv_tpl.AllowDelete = true;
				switch ( type )
				{
					case "index":
						dv_tpl.RowFilter = "tSort='index' and tDefault=1";		// 查询option为index的缺省模板
						if ( dv_tpl.Count==1 )
							fileName = dv_tpl[0]["tFile"].ToString();
						break;
					case "list":	// 读取栏目的模板id
						dt = DTclass();
						dv = new DataView(dt);
						dv.AllowDelete = true;
						dv.RowFilter = "classid="+classid;
						myTempID = 0;
						if ( dv.Count==1 )
							if ( (int)dv[0]["depth"]==0 )
								myTempID = (int)dv[0]["cTempid"];
							else
							{
								// For example, ppath "0,3" with classid 12 becomes "0,3,12", which
								// keeps the ancestors and the class itself when they have their
								// own list template. The last match in the view's row order wins.
								string ppath = dv[0]["ppath"].ToString();
								ppath += ","+classid;
								dv.RowFilter = "classid in ("+ppath+") and cTempid>0";
								if ( dv.Count>0 )
									myTempID = (int)dv[dv.Count-1]["cTempid"];
							}
						// With no class template found, the default list template is used, and
						// exactly one matching row is needed or the name stays empty.
						if ( myTempID==0 )
							dv_tpl.RowFilter = "tSort='list' and tDefault=1";	// 若栏目不存在该模板,则查询option为list的缺省模板
						else
							dv_tpl.RowFilter =  "tSort='list' and templateid="+myTempID;
						if ( dv_tpl.Count==1 )
							fileName = dv_tpl[0]["tFile"].ToString();
						break;
					case "show":
						dt = DTclass();
						dv = new DataView(dt);
						dv.AllowDelete = true;
						dv.RowFilter = "classid="+classid;
						myTempID = 0;
						if ( dv.Count==1 )
							if ( (int)dv[0]["depth"]==0 )
								myTempID = (int)dv[0]["newsTempid"];
							else
							{
								string ppath = dv[0]["ppath"].ToString();
								ppath += ","+classid;
								dv.RowFilter = "classid in ("+ppath+") and newsTempid>0";
								if ( dv.Count>0 )
									myTempID = (int)dv[dv.Count-1]["newsTempid"];
							}
						if ( myTempID==0 )
							dv_tpl.RowFilter = "tSort='show' and tDefault=1";	// 若栏目不存在该模板,则查询option为show的缺省模板
						else
							dv_tpl.RowFilter =  "tSort='show' and templateid="+myTempID;
						if ( dv_tpl.Count==1 )
							fileName = dv_tpl[0]["tFile"].ToString();
						break;
					default:
						break;
				}
				// An unknown type stores an empty name under its key.
				ht.Add(htname,fileName);
				return fileName;
			}
		}

		private string TransFile ( string type )
		{
			return TransFile(type,classID);
		}

		#region Trans
		public void Trans ( string type )
		{
			string tFile = TransFile(type);
			if ( tFile=="" )
				Response.Write("<font size=3 face=Arial>No Template File</font>");
			else
			{
				// Clearing first drops any output already buffered, so only the executed
				// template's output is sent.
				Response.Clear();
				Server.Execute(tFile);
			}
		}
		#endregion

	}
}

/*
 * Builds and saves the per-administrator permissions page, open only to users whose Class is 1. A
 * GET with ?id= renders a form of permission checkboxes plus a tree of article categories, each
 * pre-ticked from the admin row's popedom and classids columns. Posting that form back carries the
 * id in a hidden field, which routes Page_Load to PostForm. PostForm stores the ticked values as
 * comma-separated strings, the same format HavePower reads back when the form is next drawn.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talradex;

namespace Article.Admin
{
	public class Power:BasePage
	{
		public Label myLabel;

		public Literal Username, Content;
		
		public void Page_Load(Object sender, EventArgs E)
		{
			lang = GetLanguage("admin_power.aspx");
			// Any user whose Class is not 1 gets an empty page rather than an error message.
			if(user.Class != 1)
				Page.Visible = false;
			else
			{
				myLabel.Visible = false;
				// The hidden id field exists only in the rendered form, so its presence in the
				// POST body marks a submission.
				if(Request.Form["id"]==null)
					WriteForm();
				else
					PostForm();
			}
		}
		
		private void WriteForm()
		{
			int id;
			string power, classids;
			StringBuilder strShow = new StringBuilder();
			if(Request.QueryString["id"] != null)
				id = int.Parse(Request.QueryString["id"]);
			else
			{
				myLabel.Text = lang["wrong_parameter"].ToString();
				myLabel.Visible = true;
				return;
			}
			
			DataSet ds = new DataSet();
			
			// The same DataSet later receives the "class" table, so both queries share ds.
			myCommand.CommandText = "select username, popedom, classids from admin where id=" + id;
			myAdapter.Fill(ds, "admin");
			if(ds.Tables["admin"].Rows.Count > 0)
			{
				Username.Text = ds.Tables["admin"].Rows[0][0].ToString() + lang["title_power"];
				strShow.Append("<table width=100% cellpadding=4 cellspacing=0 border=0>");
				strShow.Append("<form method=post><tr><td>");
				
				// A NULL column means no permissions and is treated as an empty string, which
				// HavePower always answers false for.
				if(ds.Tables["admin"].Rows[0].IsNull(1))
					power = "";
				else
					power = (string)ds.Tables["admin"].Rows[0][1];
					
				if(ds.Tables["admin"].Rows[0].IsNull(2))
					classids = "";
				else
					classids = (string)ds.Tables["admin"].Rows[0][2];
			}
			else
			{
				myLabel.Text = lang["member_not_exist"].ToString();
				myLabel.Visible = true;
				return;
			}
			
			strShow.Append("<tr><td class='tdbg-dark'>");
			strShow.Append("<input type=hidden name=id value=");
			strShow.Append(id);
			strShow.Append(">");

			strShow.Append("<input type=checkbox name=power value='addnews' ");
			if(HavePower(power, "addnews"))
				strShow.Append("checked");
			strShow.Append(">");
			strShow.Append(lang["power_add_news"].ToString());
			
			strShow.Append("&nbsp; ");
			strShow.Append("<input type=checkbox name=power value='addnchk' ");
			if(HavePower(power, "addnchk"))
				strShow.Append("checked");
			strShow.Append(">");
			strShow.Append(lang["power_add_without_check"].ToString());

			strShow.Append("&nbsp; ");
			strShow.Append("<input type=checkbox name=power value='chgnews' ");
			if(HavePower(power, "chgnews"))
				strShow.Append("checked");
			strShow.Append(">");
			strShow.Append(lang["power_modify_news"].ToString());
		
		
			strShow.Append("&nbsp; ");
			strShow.Append("<input type=checkbox name=power value='remarks' ");
			if(HavePower(power, "remarks"))
				strShow.Append("checked");
			strShow.Append(">");
			strShow.Append(lang["power_manage_remarks"].ToString());
		
			strShow.Append("&nbsp; ");
			strShow.Append("<input type=checkbox name=power value='chknews' ");
			if(HavePower(power, "chknews"))
				strShow.Append("checked");
			strShow.Append(">");
			strShow.Append(lang["power_check_news"].ToString());

			strShow.Append("&nbsp; ");
			strShow.Append("<input type=checkbox name=power value='modifync' ");
			if(HavePower(power,"modifync"))
				strShow.Append("checked");
			strShow.Append(">");
			strShow.Append(lang["power_delete_not_check"].ToString());
			
			strShow.Append("</td></tr><tr><td class=tdbg>");
			strShow.Append("<input type=checkbox onclick='checkAll(document.all.allclass);'>");
			strShow.Append(lang["select_revert"].ToString());
			strShow.Append("<br><span id='allclass' name='allclass'>");
			
			// The rows must arrive in orderid order with each node followed by its descendants.
			// Otherwise the arrLine flags read below would belong to nodes outside this node's
			// ancestor chain.
			myCommand.CommandText = "select classid, class, lastnode, child, depth from Aclass order by orderid";
			myAdapter.Fill(ds, "class");
			string tlink;
			bool LastNode;
			int childnum, depth;
			string classname;
			int i, classid;
			
			foreach(DataRow dr in ds.Tables["class"].Rows)
			{
				tlink="";
				LastNode = (bool)dr["lastNode"];
				childnum = (int)dr["child"];
				depth = (int)dr["depth"];
				classname = dr["class"].ToString();
				classid = (int)dr["classid"];
				// Records whether this node has further siblings after it, so deeper descendants
				// know to draw a vertical line at this level.
				if(LastNode==true)
					arrLine[depth] = false;
				else
					arrLine[depth] = true;
                                        
        		// Each ancestor level gets a line image if the ancestor at that depth was not
        		// last, and a blank otherwise. Example: a depth-2 node whose depth-0 ancestor was
        		// last and whose depth-1 ancestor was not gets an empty image, then a line image.
        		for(i=0; i<depth;i++)
        	        	if(arrLine[i] == true)
        	        		tlink = tlink + "<img align=absmiddle src=pic/admin_tree_line.gif>";
       		         	else
        	                	tlink = tlink + "<img align=absmiddle src=pic/admin_tree_empty.gif>";

                	if(LastNode==true)
                	{
                    		if( childnum>0)
                       			tlink = tlink + "<img align=absmiddle src=pic/admin_tree_plusbottom.gif>";
                    		else
                        		tlink = tlink + "<img align=absmiddle src=pic/admin_tree_minusbottom.gif>";
                	}
                	else
                	{
                    		if( childnum>0)
                        		tlink = tlink + "<img align=absmiddle src=pic/admin_tree_plusmiddle.gif>";
                    		else
                        		tlink = tlink + "<img align=absmiddle src=pic/admin_tree_minusmiddle.gif>";
                	}
                	
				strShow.Append(tlink);
				strShow.Append("<input type=checkbox name=classids value=");
				strShow.Append(classid);
				if(HavePower(classids, classid.ToString()))
					strShow.Append(" checked");
				strShow.Append(">");
				strShow.Append(classname);
				strShow.Append("<br>");
			}
			
			strShow.Append("</span><center><input type=submit value=");
			strShow.Append(lang["modify_text"].ToString());
			strShow.Append(">&nbsp; &nbsp;<input type=reset value=");
			strShow.Append(lang["reset_text"].ToString());
			strShow.Append("><center>");
			strShow.Append("</td></tr></form></table>");
			Content.Text = strShow.ToString();
		}
		
		public void PostForm()
		{
			// The label shows either the error or the success text, so it is made visible before
			// either branch.
			myLabel.Visible = true;
			
			if(Request.Form["id"]==null)
				myLabel.Text = lang["wrong_parameter"].ToString();
			else
			{
				object power, classids;
				int id;
				
				id = int.Parse(Request.Form["id"]);
				
				// When no box is ticked the field is absent, and DBNull stores NULL. When several
				// are ticked, ASP.NET joins their values with commas, for example
				// "addnews,chgnews".
				if(Request.Form["power"]==null)
					power = DBNull.Value;
				else
					power = Request.Form["power"];
				if(Request.Form["classids"]==null)
					classids = DBNull.Value;
				else
					classids = Request.Form["classids"];
				
				// OleDb binds "?" placeholders by position, not by name, so the two AddWithValue
				// calls must stay in this order.
				myCommand.CommandText = "update admin set popedom=?,classids=? where id=" + id;
				// myCommand is shared with other queries on the page, so its parameters are
				// cleared before use and again afterwards.
				myCommand.Parameters.Clear();
				myCommand.Parameters.AddWithValue("@power", power);
				myCommand.Parameters.AddWithValue("@classids", classids);
				myCommand.ExecuteNonQuery();
				myCommand.Parameters.Clear();
				myLabel.Text = lang["power_set_success"].ToString();
			}
		}
		
		/// <summary>
		/// Tests whether sub appears as a whole comma-separated item of fullstring. With "1,12",
		/// sub "12" matches, while "2" fails because it is neither a complete first item nor
		/// preceded by a comma and followed by a comma or the end. sub goes into the pattern
		/// unescaped.
		/// </summary>
		private bool HavePower(string fullstring, string sub)
		{
			if(fullstring == "" || sub == "")
				return false;
			else if(Regex.IsMatch(fullstring, "^(\\w+,)*" + sub + "(,\\w+)*$"))
				return true;
			else
				return false;
		}
		
		
		/// <summary>
		/// Holds one "more siblings follow" flag per tree depth, indexed 0 to 9, and is carried
		/// across rows in WriteForm's category loop.
		/// </summary>
		bool[]	arrLine = new bool[10];
	}
}

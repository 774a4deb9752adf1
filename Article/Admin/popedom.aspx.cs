/*
 * Lets a class-1 user view and edit another admin's permissions, held in the admin table as
 * comma-separated lists. Page_Load checks the user and picks a path: a GET with an id query value
 * runs WriteForm, and a posted form runs PostForm. WriteForm reads the target row and draws a
 * checkbox form, using HavePopedom to pre-check stored values. The form posts back the id and the
 * checked boxes, and PostForm writes them back to the same row.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Web.UI.WebControls;
using Talradex.Consts;
using Talradex.Users;

namespace Article.Admin
{
  public class Popedom:BasePage
  {
    public Label myLabel;
    public void Page_Load(object sender, System.EventArgs E)
    {
      myConst = new MyConst(MapPath(""));
      Talradex.Users.Users myUser = NewUser();
      // Any user whose Class is not 1 gets an invisible page and no form.
      if (myUser.Class != 1)
      {
        Page.Visible = false;
      }
      else
      {
        myLabel.Style["text-align"] = "center";
        // The hidden id field is only present when the form is posted back, so its absence marks a
        // first visit.
        if (Request.Form["id"] == null)
          WriteForm();
        else
          PostForm();
      }
    }

    private void WriteForm()
    {
      int id;
      string popedom, classids, nclassids;
      StringBuilder sb = new StringBuilder();
      if (Request.QueryString["id"] != null)
        id = int.Parse(Request.QueryString["id"]);
      else
      {
        myLabel.Text = "非法的参数";
        return;
      }
      sb.Append("<table width=80% class=border cellpadding=4 cellspacing=0 border=0>");
      OleDbConnection conn = new OleDbConnection();
      conn.ConnectionString = myConst.ConnString;
      OleDbDataAdapter oda = new OleDbDataAdapter();
      OleDbCommand cmd = new OleDbCommand();
      oda.SelectCommand = cmd;
      cmd.Connection = conn;
      DataSet ds = new DataSet();
      // The query is built from the parsed integer. A non-numeric id makes int.Parse throw before
      // any database call.
      cmd.CommandText = "select username, popedom, classids, nclassids from admin where id=" + id;
      oda.Fill(ds, "admin");
      if (ds.Tables["admin"].Rows.Count>0)
      {
        sb.Append("<tr><td class=title align=center height=25><b>");
        sb.Append(ds.Tables["admin"].Rows[0][0]);
        sb.Append("</b> 的权限</td></tr><form method=post><tr><td>");
        // A NULL column becomes an empty string, so HavePopedom returns false and the box starts
        // unchecked.
        if (ds.Tables["admin"].Rows[0].IsNull(1)) popedom = ""; else popedom = (string)ds.Tables["admin"].Rows[0][1];
        if (ds.Tables["admin"].Rows[0].IsNull(2)) classids = ""; else classids = (string)ds.Tables["admin"].Rows[0][2];
        if (ds.Tables["admin"].Rows[0].IsNull(3)) nclassids = "";else  nclassids = (string)ds.Tables["admin"].Rows[0][3];
      }
      else
      {
        myLabel.Text = "用户不存在";
        return;
      }
      sb.Append("<tr><td class=title2>");
      // The hidden id is how PostForm knows which row to update.
      sb.Append("<input type=hidden name=id value=");
      sb.Append(id);
      sb.Append(">");
      sb.Append("<input type=checkbox name=popedom value='addnews' ");
      if (HavePopedom(popedom, "addnews")) sb.Append("checked");
      sb.Append(">添加新闻&nbsp; ");
      sb.Append("<input type=checkbox name=popedom value='addnchk' ");
      if (HavePopedom(popedom, "addnchk")) sb.Append("checked");
      sb.Append(">添加新闻不需审核&nbsp; ");
      sb.Append("<input type=checkbox name=popedom value='chgnews' ");
      if (HavePopedom(popedom, "chgnews")) sb.Append("checked");
      sb.Append(">修改新闻&nbsp; ");
      sb.Append("<input type=checkbox name=popedom value='remarks' ");
      if (HavePopedom(popedom, "remarks")) sb.Append("checked");
      sb.Append(">管理评论&nbsp; ");
      sb.Append("<input type=checkbox name=popedom value='chknews' ");
      if (HavePopedom(popedom, "chknews")) sb.Append("checked");
      sb.Append(">审核新闻&nbsp; (请从下边选择这些权限的适用范围)");
      sb.Append("</td></tr><tr><td class=tdbg>");
      cmd.CommandText = "select classid, class from Aclass order by orderid";
      oda.Fill(ds, "class");
      for (int i = 0; i < ds.Tables["class"].Rows.Count; i++)
      {
        sb.Append("<span id=class");
        sb.Append(ds.Tables["class"].Rows[i][0]);
        sb.Append(">");
        sb.Append("<input type=checkbox name=classids value=");
        sb.Append(ds.Tables["class"].Rows[i][0]);
        // Passes this class's span and the name of the subclass group to the client-side
        // uncheckChild, so a checked class and its subclasses are not both ticked.
        sb.Append(" onclick=\"if(this.checked){uncheckChild(document.all.class");
        sb.Append(ds.Tables["class"].Rows[i][0]);
        sb.Append(",'nclassids');}\" ");
        if (HavePopedom(classids, ds.Tables["class"].Rows[i][0].ToString())) sb.Append("checked");
        sb.Append("><b>");
        sb.Append(ds.Tables["class"].Rows[i][1]);
        sb.Append("</b><br>");

        // The adapter's select command is the same cmd object, so this replaces the text the next
        // Fill uses.
        oda.SelectCommand.CommandText = "select nclassid, nclass from Anclass where classid=" + ds.Tables["class"].Rows[i][0]+
          " order by norderid";
        // Without clearing, Fill would add this class's subclasses to the rows left from the
        // previous class.
        if (ds.Tables.Contains("nclass")) ds.Tables["nclass"].Clear();
        oda.Fill(ds, "nclass");
        for (int j = 0; j < ds.Tables["nclass"].Rows.Count; j++)
        {
          sb.Append("<input type=checkbox name=nclassids value=");
          sb.Append(ds.Tables["nclass"].Rows[j][0]);
          sb.Append(" onclick=\"if(this.checked){uncheckChild(document.all.class");
          sb.Append(ds.Tables["class"].Rows[i][0]);
          sb.Append(",'classids');}\" ");
          if (HavePopedom(nclassids, ds.Tables["nclass"].Rows[j][0].ToString())) sb.Append("checked");
          sb.Append(">");
          sb.Append(ds.Tables["nclass"].Rows[j][1]);
          sb.Append("&nbsp; ");
          // The break follows j = 8, 16, and so on. The first line therefore holds nine subclasses
          // and later lines hold eight.
          if (j % 8 == 0 && j > 0) sb.Append("<br>");
        }
        sb.Append("<hr size=1 color=#DDDDDD width=90% >");
      }
      sb.Append("<center><input type=submit value=修改>&nbsp; &nbsp;<input type=reset value=重来><center>");
      sb.Append("</td></tr></form></table>");
      myLabel.Text = sb.ToString();
    }
    public void PostForm()
    {
      if (Request.Form["id"] == null)
        myLabel.Text = "非法参数";
      else
      {
        int id = int.Parse(Request.Form["id"]);
        object popedom, classids, nclassids;
        // When several checkboxes share a name, the form value arrives comma-joined, for example
        // "addnews,chgnews". With nothing checked the key is absent, and DBNull stores NULL in the
        // column.
        if (Request.Form["popedom"] == null) popedom = DBNull.Value; else popedom = Request.Form["popedom"];
        if (Request.Form["classids"] == null) classids = DBNull.Value;else classids = Request.Form["classids"];
        if (Request.Form["nclassids"] == null) nclassids = DBNull.Value; else nclassids = Request.Form["nclassids"];
        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = myConst.ConnString;
        OleDbCommand cmd = new OleDbCommand();
        cmd.Connection = conn;
        cmd.CommandText = "update admin set popedom=?" +
                ",classids=?" +
                ",nclassids=?" +
                " where id=" + id;
        // OleDb binds "?" placeholders by position, so these adds must follow the order of the
        // columns in the SQL.
        cmd.Parameters.AddWithValue("@popedom", popedom);
        cmd.Parameters.AddWithValue("@classids", classids);
        cmd.Parameters.AddWithValue("@nclassids", nclassids);
        conn.Open();
        cmd.ExecuteNonQuery();
        conn.Close();
        myLabel.Text = "<br><br>用户权限设置成功！";
      }
    }
    /// <summary>
    /// Tests whether sub is a whole item of a comma-separated list, not just a substring. For
    /// "addnews,chgnews" and "chgnews", the first checks fail. LastIndexOf(",chgnews") is 7, which
    /// equals 15 - 7 - 1, so the last-item branch returns true.
    /// </summary>
    bool HavePopedom(string fullstring, string sub)
    {
      if (fullstring == "")
        return false;
      else if (fullstring == sub)
        return true;
      else if (fullstring.IndexOf(sub + ",") == 0)
        return true;
      else if (fullstring.IndexOf("," + sub + ",") >= 0)
        return true;
      else if (fullstring.LastIndexOf("," + sub) >= 0 && fullstring.LastIndexOf("," + sub) == fullstring.Length - sub.Length - 1)
        return true;
      else
        return false;
    }
  }
}

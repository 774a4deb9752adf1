/*
 * Shows an admin dashboard to admin users only. It reads one row of site-wide counts from the
 * const table into the SysInfo label and adds a summary of the current user's permissions. It then
 * binds myDL to every admin user, ordered by addnum from highest to lowest. GetName is called per
 * list row to number the rows in bind order, using the rank field.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using Talradex.Users;
using Talradex.Consts;
namespace Article.Admin
{
	public class Main : BasePage
	{
    public Label CopyRight;
    public Label SysInfo;
    public DataList myDL;
    public void Page_Load(object sender, EventArgs E)
    {
      // Non-admins get a hidden page, and no queries run.
      if(!user.IsAdmin) Page.Visible = false;
      else
      {
        CopyRight.Text = myConst.Copyright ;
        DataSet myDS = new DataSet();
        myCommand.CommandText = "select top 1 articleNum, imgNewsNum, hiddenNum, membernum, ncMemberNum from const";
        myReader = myCommand.ExecuteReader();
        // If the const table has no row, the counts are skipped and only the rest of the text is
        // built.
        if(myReader.Read())
        {
          SysInfo.Text = "系统信息：发布新闻总数 <b>";
          // Each count column shows 0 when the database value is null; otherwise it shows the
          // integer.
          if(myReader.IsDBNull(0)) SysInfo.Text += "0";
          else SysInfo.Text += myReader.GetInt32(0);
          SysInfo.Text += "</b> 图片新闻总数 <b>";
          if(myReader.IsDBNull(1)) SysInfo.Text += "0";
          else SysInfo.Text += myReader.GetInt32(1);
          SysInfo.Text += "</b> 待审新闻数 <b>";
          if(myReader.IsDBNull(2)) SysInfo.Text += "0";
          else SysInfo.Text += myReader.GetInt32(2);
          SysInfo.Text += "</b> 会员数 <b>";
          if(myReader.IsDBNull(3)) SysInfo.Text += "0";
          else SysInfo.Text += myReader.GetInt32(3);
          SysInfo.Text += "</b> 待审核会员数 <b>";
          if(myReader.IsDBNull(4)) SysInfo.Text += "0";
          else SysInfo.Text += myReader.GetInt32(4);
        }
        SysInfo.Text += "</b><br><b>授权用户</b>：" + myConst.UserID;
        SysInfo.Text += "<br><b>您的权限</b>：";
        // Class 1 is treated as having all rights and an empty Popedom as having none. Otherwise
        // each of the five codes is checked with HavePopedom and listed if held.
        if(user.Class == 1) SysInfo.Text += "您是系统管理员，拥有所有权限";
        else if(user.Popedom == "") SysInfo.Text += "您是新闻管理员，没有任何权限";
        else
        {
          SysInfo.Text += "您是新闻管理员，拥有权限: ";
          if(user.HavePopedom(user.Popedom,"addnews")) SysInfo.Text += "<u>添加新闻</u> ";
          if(user.HavePopedom(user.Popedom,"addnchk")) SysInfo.Text += "<u>添加新闻无需审核</u> ";
          if(user.HavePopedom(user.Popedom,"chgnews")) SysInfo.Text += "<u>修改新闻</u> ";
          if(user.HavePopedom(user.Popedom,"remarks")) SysInfo.Text += "<u>管理评论</u> ";
          if(user.HavePopedom(user.Popedom,"chknews")) SysInfo.Text += "<u>审核新闻</u> ";
        }
        // The reader is closed before the command text is replaced and the adapter fills, since an
        // open OleDb reader blocks other commands on its connection.
        myReader.Close();
        SysInfo.Text += "<br>使用说明：请先添加分类然后才能添加新闻";
        SysInfo.Text += "<br><span style='text-align:right;width:100%'>程序提供:<a href=http://www.vendor.example/ target=_blank>示例软件</a> 制作:示例作者</span>";
        myCommand.CommandText = "select username,addnum from admin order by addnum desc";
        myAdapter.Fill(myDS);
        myDL.DataSource = myDS.Tables[0].DefaultView;
        myDL.DataBind();
      }
    }
    /// <summary>
    /// Running row counter, starting at 0 for each page instance.
    /// </summary>
    public int rank = 0;
    /// <summary>
    /// Adds one to rank on every call, so the third bound row yields "3.name". The current user's
    /// name is bolded.
    /// </summary>
    public string GetName(string name)
    {
      rank ++;
      if(name == user.Username)
      return rank + ".<b>" + name + "</b>";
      else return rank + "." + name;
     }
	}
}

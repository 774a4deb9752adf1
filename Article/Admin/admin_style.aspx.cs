/*
 * Runs an admin page for style records. Each record holds a name, a CSS file path and a set of
 * image paths. Page_Load hides the page unless the user's Class is 1. On the first request it
 * copies the inherited style's values into the text boxes, reads the CSS file into cssBody and
 * binds the radio list of all styles. Submit saves the row with the shared adapter, writes the CSS
 * file, passes the selected id to InitStyle and clears the "style" cache. Delete removes only
 * styles that are not the default, and changing the radio selection reloads the fields.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Sql;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talradex.Users;
using Talradex.Consts;
using System.Data.SqlClient;   

namespace Article.Admin
{ 
	public class Style : BasePage 
	{  
	   public Label myLabel;
	   public TextBox name;
	   public TextBox css;
	   public TextBox picNew1;
	   public TextBox picNew2;
	   public TextBox picNew3;
	   public TextBox picBullet;
	   public TextBox picNavBullet;
	   public TextBox picVclassBullet;
	   public TextBox picLock;
	   public TextBox picImg;
	   public TextBox picFlash;
	   public TextBox picDown;
	   public TextBox picHeadline;
	   public TextBox picMore;
	   public TextBox picNavSeparator;
	   public RadioButtonList allStyle;
	   public TextBox cssBody;
	   public CheckBox addNew;
		  
	   /// <summary>
	   /// The fields are filled only when the request is not a postback, so text the admin has
	   /// edited is not overwritten before the click handlers read it.
	   /// </summary>
	   private void Page_Load(Object sender, EventArgs e) 
	   {

		    // myConst is rebuilt from the page's mapped folder on every request, before the user
		    // check.
		    myConst= new MyConst(
			    MapPath(""));
			myLabel.Text="";
			    Users user=NewUser();
			    if(user.Class!=1)
			        Page.Visible=false;
			    else if(!Page.IsPostBack)
			    {
			       GetStyle();	
			       GetCss(style.Css);
			       BindallStyle();
			    }
		}
	
	  /// <summary>
	  /// Values are HTML-encoded before they are placed in the text boxes.
	  /// </summary>
	  private void GetStyle()
	  {
	    name.Text=Server.HtmlEncode(style.Name);
	    css.Text=Server.HtmlEncode(style.Css);
	    picNew1.Text=Server.HtmlEncode(style.PicNew1);
	    picNew2.Text=Server.HtmlEncode(style.PicNew2);
	    picNew3.Text=Server.HtmlEncode(style.PicNew3);
	    picBullet.Text=Server.HtmlEncode(style.PicBullet);
	    picNavBullet.Text=Server.HtmlEncode(style.PicNavBullet);
	    picVclassBullet.Text=Server.HtmlEncode(style.PicVclassBullet);
        picLock.Text=Server.HtmlEncode(style.PicLock);
	    picImg.Text=Server.HtmlEncode(style.PicImg);
	    picFlash.Text=Server.HtmlEncode(style.PicFlash);
	    picDown.Text=Server.HtmlEncode(style.PicDown);
	    picHeadline.Text=Server.HtmlEncode(style.PicHeadline);
	    picMore.Text=Server.HtmlEncode(style.PicMore);
	    picNavSeparator.Text=Server.HtmlEncode(style.PicNavSeparator);
	  }
	  
	  
	  
	  /// <summary>
	  /// After binding, the list keeps the id that was selected before, or else selects the default
	  /// style (isdefault=1). For example, if the selected id 7 no longer exists and the default is
	  /// id 2, no item matches 7, so the second loop selects id 2.
	  /// </summary>
	  public void BindallStyle()
	  {
		DataSet mydata=new DataSet();
		DataView styleView;

		int asel=-1,adef=-1;
		if(allStyle.SelectedIndex>=0)
		  asel=int.Parse(allStyle.SelectedItem.Value);


		myCommand.CommandText="select name,id,isdefault from style order by name";
        myAdapter.Fill(mydata,"style");
		allStyle.DataSource=mydata.Tables[0].DefaultView;
        allStyle.DataTextField="name";
		allStyle.DataValueField="id";
		allStyle.DataBind();
		


		styleView=mydata.Tables[0].DefaultView;
		styleView.AllowDelete=true;

		// The list has already copied its items, so filtering the same view here only narrows the
		// lookup of the default id.
		styleView.RowFilter="isdefault=1";
		if(styleView.Count>0)
		{
		       // If several rows have isdefault=1, the first in name order counts as the default.
		       adef=(int)(styleView[0]["id"]);
		       if(asel<0)
			   asel=adef;
		}

		for(int i=0;i<allStyle.Items.Count;i++)
		{
		      if(int.Parse(allStyle.Items[i].Value)==asel)
			      allStyle.SelectedIndex=i;
	
		      if(int.Parse(allStyle.Items[i].Value)==adef)
			      allStyle.Items[i].Text+="(默认)";
		}

		if(allStyle.SelectedIndex<0)
		for(int i=0;i<allStyle.Items.Count;i++)
		{

		      if(int.Parse(allStyle.Items[i].Value)==adef)
			      allStyle.SelectedIndex=i;

		}
	}

	  /// <summary>
	  /// The virtual path is mapped to disk and the file is read as GB2312. An empty path or a
	  /// missing file leaves cssBody unchanged.
	  /// </summary>
	  public void GetCss(string path)
    	  {
            	if(path=="")
		     return;
		path=Server.MapPath(path);

		if(!File.Exists(path))
		   return;
	

		StreamReader sr =  new StreamReader(path,Encoding.GetEncoding("gb2312"));

		cssBody.Text=sr.ReadToEnd();

		sr.Close();


	  }
	  	/// <summary>
	  	/// The file is overwritten, and its folder is created first if needed. Any error is shown
	  	/// in myLabel instead of being thrown.
	  	/// </summary>
	  	public void SetCss(string path)
    	  {
            	if(path=="")
		     return;
		path=Server.MapPath(path);

	    	

		string dir=Path.GetDirectoryName(path);


		try
	  	{
		if(!Directory.Exists(dir))
			Directory.CreateDirectory(dir);

		StreamWriter sw= new StreamWriter(path,false,Encoding.GetEncoding("gb2312"));
		sw.Write(cssBody.Text);
		sw.Close();


          	}
          	catch(Exception e)
          	{
		myLabel.Text="由于以下原因无法保存样式表:"+e.Message;

		return ;
          
          	}




	  }
	  
	  
	 /// <summary>
	 /// When addNew is checked, a new row is filled and added, and the row that was loaded stays
	 /// unchanged. Otherwise the loaded row is edited, and nothing happens if that row is gone.
	 /// </summary>
	 public void Submit_Onclick(Object sender, EventArgs e)
	 { 
		DataSet mydata=new DataSet();

		myCommand.CommandText="select * from style where id="+int.Parse(allStyle.SelectedItem.Value);
		// The command builder's schema is refreshed so that its generated commands match the new
		// select text.
		myCB.RefreshSchema();

		myAdapter.Fill(mydata,"style");

		DataRow dr;

		if(addNew.Checked)
		    dr=mydata.Tables["style"].NewRow();
		else
		{
		    if(mydata.Tables["style"].Rows.Count<1)
		       return;
		    dr= mydata.Tables["style"].Rows[0];
		}

	    dr["name"]=name.Text;
	    dr["css"]=css.Text;
	    dr["picnew1"]=picNew1.Text;
	    dr["picnew2"]=picNew2.Text;
	    dr["picnew3"]=picNew3.Text;
	    dr["picbullet"]=picBullet.Text;
	    dr["picnavbullet"]=picNavBullet.Text;
	    dr["picvclassbullet"]=picVclassBullet.Text;
	    dr["piclock"]=picLock.Text;
	    dr["picimg"]=picImg.Text;
	    dr["picflash"]=picFlash.Text;
	    dr["picdown"]=picDown.Text;
	    dr["picheadline"]=picHeadline.Text;
	    dr["picmore"]=picMore.Text;
	    dr["picnavseparator"]=picNavSeparator.Text;
		if(addNew.Checked)
		    {
			   mydata.Tables["style"].Rows.Add(dr);
			   // Clearing the box makes the next submit edit a row instead of inserting again.
			   addNew.Checked=false;
		    }
	 
		myAdapter.Update(mydata,"style");


		

	    // After an insert, the rebind keeps the style that was selected before, and that id is the
	    // one passed to InitStyle.
	    BindallStyle();
	    SetCss(css.Text);

		
	    InitStyle(int.Parse(allStyle.SelectedItem.Value));

	    ClearCache("style");
		 
	  }

      public void Delete_Onclick(Object sender, EventArgs e)
      {
		
		// The isdefault=0 condition makes deleting the default style affect zero rows, which shows
		// the failure message.
		myCommand.CommandText="delete from style where isdefault=0 and id="+int.Parse(allStyle.SelectedItem.Value);
	    int aff=myCommand.ExecuteNonQuery();
		if(aff==0)
	       myLabel.Text="删除失败，可能你要删除的风格为默认风格";
		else
		{

		   myLabel.Text="删除成功";
		   BindallStyle();
		   ClearCache("style");
			
		}
	}
	  
	  
	  /// <summary>
	  /// GetStyle and GetCss read the inherited style only after InitStyle has been given the newly
	  /// selected id.
	  /// </summary>
	  public void allStyle_CheckedChanged(Object sender, EventArgs e)
	  {
	   InitStyle(int.Parse(allStyle.SelectedItem.Value));
	   GetStyle();
	   GetCss(style.Css);
	  }
	}
}

/*
 * Admin page that moves every article from one class and second-level class pair to another and
 * keeps the stored counters in step. On first load it fills the source and target class lists from
 * Aclass, then fills each second-level list for whichever class is selected. Changing either class
 * rebinds only its own second-level list. On submit it counts regular and image articles in the
 * source pair, reassigns rows in article and article_nc, then shifts the counts between the Aclass
 * and Anclass rows and clears the "nclass" cache. Every query sets the shared myCommand text first
 * and then runs the command or fills myAdapter.
 */
namespace Article.Admin
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using Talradex;
	
	public class Move : BasePage
	{
		 public Label myLabel;
		 public HtmlForm MyForm;
		 public DropDownList ClassID,NclassID,ToClassID,ToNclassID;
 		
	  	public void Page_Load(Object sender,EventArgs E)
		{	
			// Users whose Class is not 1 get the page hidden; the lists are bound only on the
			// first request, so postbacks keep the user's selections.
			if( user.Class != 1 )
				Page.Visible = false ;
			else if( !Page.IsPostBack )
			{
				string sql = "select * from Aclass order by orderID";
				myCommand.CommandText = sql ;
				DataSet ds = new DataSet();
				myAdapter.Fill( ds , "Aclass");
				
				ClassID.DataSource = ds;
				ClassID.DataTextField = "class" ;
				ClassID.DataValueField = "classid" ;
				ClassID.DataBind();

				ToClassID.DataSource = ds;
				ToClassID.DataTextField = "class" ;
				ToClassID.DataValueField = "classid" ;
				ToClassID.DataBind();

				// Both class lists are bound to the same DataSet, so one count check covers both;
				// with no classes, SelectedItem would be null.
				if( ClassID.Items.Count > 0 )
				{
					NClassDataBind( NclassID , int.Parse( ClassID.SelectedItem.Value ) );
					NClassDataBind( ToNclassID , int.Parse( ToClassID.SelectedItem.Value ) );
				}
			}
		}

		public void ClassID_Change(object sender,System.EventArgs e)
		{
			NClassDataBind( NclassID , int.Parse( ClassID.SelectedItem.Value ) );
		}

		public void ToClassID_Change(object sender,System.EventArgs e)
		{
			NClassDataBind( ToNclassID , int.Parse( ToClassID.SelectedItem.Value ) );
		}

		/// <summary>
		/// Reloads the given list with the second-level classes of one class, ordered by norderid,
		/// plus one extra entry.
		/// </summary>
		private void NClassDataBind( DropDownList nList , int classid )
		{
			string sql = "select * from ANclass where classid="+classid+" order by norderid";
			myCommand.CommandText = sql;
			DataSet ds = new DataSet();
			myAdapter.Fill( ds , "ANclass");

			// The extra row is appended last with NclassID 0, so articles with no second-level
			// class (nclassid 0) can be chosen as source or target.
			DataRow dr = ds.Tables[0].NewRow();
			dr["Nclass"] = "[无二级分类新闻]";
			dr["NclassID"] = 0;
			ds.Tables[0].Rows.Add( dr );

			nList.DataSource = ds;
			nList.DataTextField = "Nclass" ;
			nList.DataValueField = "NclassID" ;
			nList.DataBind();
		}
	  
		public void Submit_OnClick(Object sender,EventArgs E)
		{
			myLabel.Visible = true;
			myLabel.Style["text-align"] = "center";
			if(Page.IsPostBack && Page.IsValid)
			{
				// Only an identical pair is rejected; the same class with a different second-level
				// class is a valid move.
				if( NclassID.SelectedItem.Value == ToNclassID.SelectedItem.Value && ClassID.SelectedItem.Value == ToClassID.SelectedItem.Value ){
					myLabel.Text="只能转移到不同的分类中";
					return ;
				}
				int articlenum,imgnum;
				int fromClass = int.Parse( ClassID.SelectedItem.Value );
				int fromNclass = int.Parse( NclassID.SelectedItem.Value );
				int toClass = int.Parse( ToClassID.SelectedItem.Value );
				int toNclass = int.Parse( ToNclassID.SelectedItem.Value );
				
				// Counts must be read before the updates below, because afterwards no rows match
				// the source pair.
				string sql = "select count(*) from article where imgnews=0 and classid="+fromClass+" and nclassid=" + fromNclass ;
	
				myCommand.CommandText = sql;
				myReader = myCommand.ExecuteReader();
				if(myReader.Read())
					articlenum = myReader.GetInt32(0);
				else
					articlenum = 0 ;
				myReader.Close() ;

				myCommand.CommandText = "select count(*) from article where imgnews=-1 and classid="+fromClass+" and nclassid=" + fromNclass ;
				myReader = myCommand.ExecuteReader();
				if(myReader.Read())
					imgnum = myReader.GetInt32(0);
				else
					imgnum = 0 ;
				myReader.Close() ;


				myCommand.CommandText = "update article set classid=" + toClass+" ,nclassid=" + toNclass +" where classid=" + fromClass + " and nclassid=" + fromNclass ;
				myCommand.ExecuteNonQuery();

				myCommand.CommandText = "update article_nc set classid=" + toClass+" ,nclassid=" + toNclass +" where classid=" + fromClass + " and nclassid=" + fromNclass ;
				myCommand.ExecuteNonQuery();

				// Example: 5 regular and 2 image articles give articlenum -5 and imgnewsnum -2
				// here and +5 and +2 on the target; if both classes are the same, the two updates
				// cancel out.
				myCommand.CommandText = "update Aclass set articlenum=articlenum-"+articlenum+",imgnewsnum=imgnewsnum-"+imgnum+", lastupdate='"+DateTime.Now+"' where classid="+fromClass;
				myCommand.ExecuteNonQuery();

				myCommand.CommandText = "update Aclass set articlenum=articlenum+"+articlenum+",imgnewsnum=imgnewsnum+"+imgnum+", lastupdate='"+DateTime.Now+"' where classid="+toClass;
				myCommand.ExecuteNonQuery();

				// Second-level counters move the combined total, 7 in the example above.
				myCommand.CommandText = "update Anclass set narticlenum=narticlenum-"+(articlenum+imgnum)+", lastupdate='"+DateTime.Now+"' where nclassid="+fromNclass;
				myCommand.ExecuteNonQuery();

				myCommand.CommandText = "update Anclass set narticlenum=narticlenum+"+(articlenum+imgnum)+", lastupdate='"+DateTime.Now+"' where nclassid="+toNclass;
				myCommand.ExecuteNonQuery();

				myLabel.Text="<br>新闻转换成功!";
				ClearCache("nclass");
			}
		}
  	}
}

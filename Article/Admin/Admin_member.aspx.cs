/*
 * An admin page lists members in a paged DataGrid and lets the admin edit or delete them.
 * Page_Load first builds the group list, dvGroup, which the edit-row dropdown and the GetGroup and
 * GetGroupIndex helpers all read. Each grid command changes grid state and then calls BindGrid,
 * which re-queries the member table and applies the optional keyword search from the query string.
 * Update and delete also adjust the groups.membernum counters to match the member's groupid value,
 * and delete also decrements const.membernum.
 */
using System;
using System.Data.OleDb;
using System.Data;

namespace Article.Admin
{
	public class Member:BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.HtmlControls.HtmlForm myForm;
		public System.Web.UI.WebControls.DataGrid MyDataGrid;
		/// <summary>
		/// Rebuilt from the groups table on every admin request; its RowFilter is shared state that
		/// GetGroup sets and leaves set, and that the dropdown binding and GetGroupIndex clear.
		/// </summary>
		public DataView dvGroup;

		public void Page_Load(Object sender,System.EventArgs E)
		{
			// myConst must exist before NewUser and every query, since it supplies the connection
			// string and the page size.
			myConst=new Talradex.Consts.MyConst(MapPath(""));
			// A user whose Class is not 1 gets a hidden page, and no group or member query runs.
			Talradex.Users.Users theUser=NewUser();
			//判断是否有权限
			if(theUser.Class!=1)
				Page.Visible=false;
			else
			{
				//构造分组的DataView
				dvGroup=DVgroup();
				this.myLabel.Style["text-align"] ="center";
				// The label stays hidden unless a handler sets a message and shows it.
				myLabel.Visible=false;
				// On postback the grid is not rebound here; each command handler rebinds after
				// changing the edit index, the page or the data.
				if(!Page.IsPostBack)	BindGrid();	
			}
		}
		
		public void MyDataGrid_Edit(Object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Only the row index is set here; the rebind raises ItemDataBound, which fills that
			// row's group dropdown.
			MyDataGrid.EditItemIndex=e.Item.ItemIndex;
			BindGrid();
		}

		public void MyDataGrid_Cancel(Object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			MyDataGrid.EditItemIndex=-1;
			BindGrid();
		}
		
		public void MyDataGrid_ItemDataBound(Object sender,System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if(e.Item.ItemType==System.Web.UI.WebControls.ListItemType.EditItem)
			{
				System.Web.UI.WebControls.DropDownList GroupID=(System.Web.UI.WebControls.DropDownList)(e.Item.FindControl("GroupID"));
				if(GroupID==null)	return;

				// GetGroup may have left a filter on dvGroup, so it is cleared to list every group
				// and keep the dropdown indices in step with the loop below.
				dvGroup.RowFilter="";
				GroupID.DataSource=dvGroup;
				GroupID.DataTextField="name";
				GroupID.DataValueField="id";
				GroupID.DataBind();
				string strSQL="select groupid from member where id="+MyDataGrid.DataKeys[e.Item.ItemIndex];
				int groupid=-1;
				OleDbConnection myConn=new OleDbConnection(myConst.ConnString);
				OleDbCommand myCmd=new OleDbCommand(strSQL,myConn);
				myConn.Open();
				OleDbDataReader myReader=myCmd.ExecuteReader();
				if(myReader.Read())
				{
					// Only the first id in a comma-separated groupid is used: "3,7" preselects
					// group 3. TryParse sets groupid to 0 on failure, so the -1 default is
					// overwritten.
					int.TryParse(myReader["groupid"].ToString().Split(',')[0], out groupid);
					for(int i=0;i<dvGroup.Count;i++)
						if((int)dvGroup[i]["id"]==groupid)
						{
							GroupID.SelectedIndex=i;
							break;
						}
				}
				myReader.Close();
				myConn.Close();
			}
		}

		public void MyDataGrid_Update(Object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			myLabel.Visible=true;
			string strSQL,UserPassword="",UserName,UserMail,UserMemo;
			string oldGroups="";int intGroupID;
			int theID=(int)MyDataGrid.DataKeys[e.Item.ItemIndex];
			UserName=((System.Web.UI.WebControls.TextBox)(e.Item.FindControl("Membername"))).Text.Replace("'","");
			UserPassword=((System.Web.UI.WebControls.TextBox)(e.Item.FindControl("Password"))).Text;
			// A blank password is never hashed and is later left out of the update, so the stored
			// password stays as it was.
			if(UserPassword!="")
				UserPassword=System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(UserPassword,"MD5");
			UserMail=((System.Web.UI.WebControls.TextBox)(e.Item.FindControl("Email"))).Text.Replace("'","");
			UserMemo=((System.Web.UI.WebControls.TextBox)(e.Item.FindControl("Remarks"))).Text.Replace("'","");
			intGroupID=int.Parse(((System.Web.UI.WebControls.DropDownList)(e.Item.FindControl("GroupID"))).SelectedItem.Value);
			
			// Counts other members with this name; the edited row is excluded by id, so keeping
			// one's own name passes.
			strSQL="select count(*) from member where name=? and id<>"+theID;
			OleDbConnection myConn=new OleDbConnection(myConst.ConnString);
			OleDbDataAdapter objAdapter=new OleDbDataAdapter(strSQL,myConn);
			// This command replaces the adapter's SelectCommand so the name parameter is bound,
			// and it is reused for every later statement.
			OleDbCommand myUpdateCmd=new OleDbCommand(strSQL,myConn);
			myUpdateCmd.Parameters.AddWithValue("name",UserName);
			objAdapter.SelectCommand=myUpdateCmd;
			DataSet ds=new DataSet();
			objAdapter.Fill(ds,"member");
			if((int)ds.Tables["member"].Rows[0][0]>0)
				myLabel.Text="会员名 "+UserName+" 已经有人使用！";
			else
			{
				// The parameters are cleared because the groupid query takes none; Fill then runs
				// the new command text into a second table.
				myUpdateCmd.Parameters.Clear();
				myUpdateCmd.CommandText="select groupid from member where id="+theID;
				objAdapter.Fill(ds,"groupid");
				if(ds.Tables["groupid"].Rows.Count==0)
					myLabel.Text="会员 "+UserName+" 不存在！";
				else
				{
					oldGroups=ds.Tables["groupid"].Rows[0]["groupid"].ToString();
					// The placeholders are added in the same order as the parameters below,
					// because OleDb binds them by position. Example: blank password, an email and
					// blank remarks give "update member set name=?,email=?,remarks=null,
					// groupid='5' where id=12" with two parameters.
					strSQL="update member set name=?,";
					if(UserPassword!="")
						strSQL+="[password]=?,";
					strSQL+="email=";
					if(UserMail=="")
						strSQL+="null";
					else
						strSQL+="?";
					strSQL+=",remarks=";
					if(UserMemo=="")
						strSQL+="null";
					else
						strSQL+="?";
					strSQL+=", groupid='"+intGroupID+"'";
					strSQL+=" where id="+theID;

					try{
						myConn.Open();
						myUpdateCmd.CommandText=strSQL;
						myUpdateCmd.Parameters.AddWithValue("name",UserName);
						if(UserPassword!="")
							myUpdateCmd.Parameters.AddWithValue("password",UserPassword);
						if(UserMail!="")
							myUpdateCmd.Parameters.AddWithValue("email",UserMail);
						if(UserMemo!="")
							myUpdateCmd.Parameters.AddWithValue("remarks",UserMemo);
						myUpdateCmd.ExecuteNonQuery();
						myUpdateCmd.Parameters.Clear();

						// The counters change only when the old groupid text differs from the new
						// id: old "3" and new 5 decrement group 3 and increment group 5. An old ""
						// only increments, and an old "5,7" with new 5 still counts as a change.
						if(oldGroups!=intGroupID.ToString())
						{
							if(oldGroups!="")
							{
								myUpdateCmd.CommandText="update groups set membernum=membernum-1 where id in ("+oldGroups+")";
								myUpdateCmd.ExecuteNonQuery();
							}
							myUpdateCmd.CommandText="update groups set membernum=membernum+1 where id="+intGroupID;
							myUpdateCmd.ExecuteNonQuery();
						}
						myConn.Close();
						myLabel.Text="<br>修改成功！";
					}
					catch
					{
						myConn.Close();
						// On failure the form is hidden, so only the error label remains.
						myForm.Visible=false;
						myLabel.Text="<br>发生错误请重试";
					}
				}
			}
		}

		public void MyDataGrid_Delete(Object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The groupid is read before the delete, because the member row is gone afterwards.
			string strSQL="select groupid from member where id="+MyDataGrid.DataKeys[e.Item.ItemIndex];
			string oldGroups;
			OleDbConnection myConn=new OleDbConnection(myConst.ConnString);
			OleDbCommand myCmd=new OleDbCommand(strSQL,myConn);
			myConn.Open();
			OleDbDataReader myReader=myCmd.ExecuteReader();
			if(myReader.Read())
				oldGroups=myReader["groupid"].ToString();
			else
			{
				myLabel.Text="<br>本会员已不存在";
				myLabel.Visible=true;
				myReader.Close();
				myConn.Close();
				return;
			}
			myReader.Close();
			
			strSQL="Delete from member where id="+MyDataGrid.DataKeys[e.Item.ItemIndex];
			try{
				myCmd.CommandText=strSQL;
				myCmd.ExecuteNonQuery();
				myLabel.Text="<br>删除成功！";
				myLabel.Visible=true;
				myCmd.CommandText="update const set membernum=membernum-1";
				myCmd.ExecuteNonQuery();
				// Every group listed in the old groupid loses one member.
				if(oldGroups!="")
				{
					myCmd.CommandText="update groups set membernum=membernum-1 where id in ("+oldGroups+")";
					myCmd.ExecuteNonQuery();
				}
			}
			catch(Exception exc)
			{
				myForm.Visible=false;
				myLabel.Text="<br>发生错误请重试<br>原因:"+exc.Message;
				myLabel.Visible=true;
			}
			myConn.Close();
			// The grid is rebound even after an error, so it reflects the current table.
			BindGrid();
		}
		
		public void MyDataGrid_Page(Object sender,System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			MyDataGrid.CurrentPageIndex=e.NewPageIndex;
			BindGrid();
		}
		
		public void BindGrid()
		{
			string strSQL,keyword;
			//搜索，加入搜索语句
			if(Request.QueryString["keyword"]!=null)
				keyword=Request.QueryString["keyword"].Replace("'","");
			else
				keyword="";
			string where;
			if(Request.QueryString["where"]!=null)
				where=Request.QueryString["where"];
			else
				where="";
			// Only "name" is accepted as the search field; any other value turns the search off.
			if(where!="name")
				where="";
			// The search matches the exact name and runs only when both a keyword and a field are
			// given.
			if(keyword==""||where=="")
				strSQL="select * from member";
			else
				strSQL=" select * from member where name=?";
				
			OleDbConnection myConn=new OleDbConnection(myConst.ConnString);
			OleDbDataAdapter objAdapter=new OleDbDataAdapter(strSQL,myConn);
			if(keyword!=""&&where!="")
				objAdapter.SelectCommand.Parameters.AddWithValue("name",keyword);
			DataSet ds=new DataSet();
			objAdapter.Fill(ds,"member");
			MyDataGrid.DataSource=ds.Tables["member"].DefaultView;
			MyDataGrid.PagerStyle.Mode=System.Web.UI.WebControls.PagerMode.NumericPages;
			//分页
			MyDataGrid.PageSize=myConst.PageSize;
			MyDataGrid.DataBind();
		}
		
		private DataView DVgroup()
		{
			//构造分组的DataView
			string strSQL="select id, name from groups";
			OleDbConnection myConn=new OleDbConnection(myConst.ConnString);
			OleDbDataAdapter objAdapter=new OleDbDataAdapter(strSQL,myConn);
			DataSet ds=new DataSet();
			objAdapter.Fill(ds,"group");
			// Fill opens and closes the connection itself, and the returned view is unfiltered.
			return ds.Tables["group"].DefaultView;
		}
		
		public string GetGroup(int id)
		{
			//在dvGroup中搜索id，并返回组名
			dvGroup.AllowDelete=true;
			// The filter stays set after this returns, so later readers of dvGroup see only this
			// row unless they clear it.
			dvGroup.RowFilter="id="+id;
			if(dvGroup.Count>0)
				return dvGroup[0]["name"].ToString();
			return "";
		}
		/// <summary>
		/// Returns the row's position in the unfiltered dvGroup, or -1 when no group has that id.
		/// </summary>
		public int GetGroupIndex(int id)
		{
			int i=0;
			//在dvGroup中搜索id，并返回索引
			dvGroup.RowFilter="";
			foreach(DataRowView myDataRow in dvGroup)
			{
				if((int)(myDataRow["id"])==id)
				{
					return i;
				}
				i++;
			}
			return -1;
		}

	}
}

/*
 * Edits one stored news article, read from the article table when the id query value is positive
 * or from article_nc when only ncid is given. On the first request it fills the class list, the
 * subclass list, the form fields and the group checkboxes from one joined query. Submit moves
 * newly uploaded temp_ files into place, updates the upload rows, shifts class, subclass, topic
 * and image-news counters, and then runs a single update. Page_Load recomputes id and ncid on
 * every request, which the other handlers depend on. Preview swaps the edit panel for rendered
 * output, and NoPreview swaps it back.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.IO;
using Talradex;

namespace Article.Admin
{
	public class ArticleEdit : BasePage
	{
		public Label myLabel;
		public Label Username;//新闻作者
		public System.Web.UI.HtmlControls.HtmlForm myForm;
		public DropDownList ClassID;
		public DropDownList NClassID;
		public System.Web.UI.HtmlControls.HtmlInputText Title;//标题
		public System.Web.UI.HtmlControls.HtmlTextArea Body;//内容
		public System.Web.UI.HtmlControls.HtmlTextArea Summary;//内容摘要
		public System.Web.UI.HtmlControls.HtmlInputText Key;//关键字
		public System.Web.UI.HtmlControls.HtmlInputText Author;//作者
		public System.Web.UI.HtmlControls.HtmlInputText Source;//来源
		public System.Web.UI.HtmlControls.HtmlInputText TitleImg;//新闻图片
		public CheckBox Htmlable;//是否使用Html格式
		public CheckBox Headline;//是否标题新闻
		public CheckBox HighLight;//是否高亮显示新闻
		public CheckBox ClearCss;//是否清除多余css样式
		public CheckBoxList PermitGroups;//会员组
		public System.Web.UI.HtmlControls.HtmlInputHidden Upload;//新闻上传文档
		public Button Submit;
		public Panel mainPanel;
		public Button NoPreview;
		/// <summary>
		/// Read from the posted topicid field on submit; on first load it comes from the stored
		/// row.
		/// </summary>
		public int  TopicID;//新闻所属专题
		/// <summary>
		/// Filled from Atopic only when TopicID is positive, and again after the topic changes on
		/// submit.
		/// </summary>
		public string Topic;//新闻所属专题名
		/// <summary>
		/// A positive value selects the article table; ncid is used only when this is below 1.
		/// </summary>
		private int id;//新闻ID
		private int ncid;//无类新闻ID

		public void Page_Load(Object sender, EventArgs e)
		{		
			if(Request.QueryString["id"]==null) 
				id=0;//有类新闻
			else
				id=int.Parse(Request.QueryString["id"]);
			if(Request.QueryString["ncid"]==null) 
				ncid=0;//无类新闻
			else
				ncid=int.Parse(Request.QueryString["ncid"]);
			// A request with neither value positive hides the form. A non-numeric value makes
			// int.Parse throw before this point.
			if(id<1 && ncid<1)
			{
				myLabel.Text="请不要直接访问本页！";
				myForm.Visible=false;
				myLabel.Visible=true;
			}
			else if(!Page.IsPostBack)
			{
				string sql="select * from Aclass order by orderid";
				DataSet ds=new DataSet();
				myCommand.CommandText=sql;
				myAdapter.Fill(ds,"Aclass");
				ClassID.DataSource=ds;
				ClassID.DataTextField="class";
				ClassID.DataValueField="classid";
				ClassID.DataBind();
				// The class table is removed so the same DataSet can be reused for the "news"
				// table below.
				ds.Tables.Remove("Aclass");
				// Joins admin on userid to get username and member on memberid to get membername.
				// Only the source table differs between the two kinds, e.g. ?ncid=7 reads
				// article_nc aliased as article with articleid=7.
				sql= "select title,content,classid,nclassid,topicid,nkey,writefrom,writer,ishtml,headline,titleimg,username,summary, highlight, userid, permitGroups, membername "
					+" from ";
				if(id>0)
					sql+="(select b.*, c.name as membername from (select article.* , a.username from article ";
				else
					sql+="(select b.*, c.name as membername from (select article.* , a.username from article_nc as article";
				sql+=" left join admin as a on a.id=article.userid) as b left join member as c on b.memberid=c.id) as d where articleid="+((id>0)?id:ncid);
				myCommand.CommandText=sql;
				myAdapter.Fill(ds,"news");
				if(ds.Tables["news"].Rows.Count<1)
				{
					myLabel.Text="<br>你要修改的新闻不存在！";
					myLabel.Visible=true;
					myForm.Visible=false;
				}
				else
				{
					DataRow dr=ds.Tables["news"].Rows[0];
					// Submit is disabled when a non-author lacks "chgnews" or holds neither the
					// class nor the subclass. Submit_OnClick repeats this check against the stored
					// row.
					if(user.ID!=(int)dr["userid"])
						if(!user.HavePopedom(user.Popedom,"chgnews") || (!user.HavePopedom(user.Classids,dr["classid"].ToString()) && !user.HavePopedom(user.Nclassids,dr["nclassid"].ToString())))
							this.Submit.Enabled=false;
					// Selects the entry matching the stored classid; with no match the default
					// selection stays.
					for(int i=0;i<ClassID.Items.Count;i++)
						if(Convert.ToInt32(ClassID.Items[i].Value)==(int )dr["classid"])
							ClassID.SelectedIndex=i;
					// The subclass list depends on the class and on user rights, so it must be
					// bound before the stored nclassid can be selected.
					NClassDataBind((int)dr["classid"]);
					for(int i=0;i<NClassID.Items.Count;i++)
						if(Convert.ToInt32(NClassID.Items[i].Value)==(int)dr["nclassid"])
							NClassID.SelectedIndex=i;
					// These fields are saved HtmlEncoded by Submit_OnClick, so they are decoded
					// for editing. Content and summary are saved without encoding and load as they
					// are.
					Title.Value=Server.HtmlDecode(dr["title"].ToString());
					Body.Value=dr["content"].ToString();
					Htmlable.Checked=(bool)dr["ishtml"];
					Headline.Checked=(bool)dr["headline"];
					HighLight.Checked=(bool)dr["highlight"];
					Key.Value=Server.HtmlDecode(dr["nkey"].ToString());
					Author.Value=Server.HtmlDecode(dr["writer"].ToString());
					Source.Value=Server.HtmlDecode(dr["writefrom"].ToString());
					TitleImg.Value=Server.HtmlDecode(dr["titleimg"].ToString());
					TopicID=(int )dr["topicid"];
					string username=dr["username"].ToString();
					string membername=dr["membername"].ToString();
					// The admin name wins over the member name; with neither, a fixed placeholder
					// is shown.
					if(username!="")
						Username.Text=username;
					else if(membername!="")
						Username.Text=membername+"(会员)";
					else
						Username.Text="未知";
					Summary.Value=dr["summary"].ToString();
					BindGroups(dr["permitGroups"].ToString());
					if(TopicID>0)
					{
						myCommand.CommandText="select topic from Atopic where topicid="+TopicID;
						myReader=myCommand.ExecuteReader();
                        if (myReader.Read())
							Topic=myReader.GetString(0);
						myReader.Close();
					}
				}
			}

		}
		public void ClassID_Chang(object sender, System.EventArgs e)//新闻分类下拉表
		{
			// Rebinding replaces the subclass items, so the earlier subclass selection is lost.
			NClassDataBind(Convert.ToUInt16(ClassID.SelectedItem.Value));
		}

		/// <summary>
		/// Users holding the whole class get all its subclasses. Users with an empty Nclassids get
		/// a query filtered on nclassid is null. Everyone else gets only the listed subclasses of
		/// this class.
		/// </summary>
		private void NClassDataBind(int classid ){//新闻子分类数据绑定

			string sql;
			if(user.HavePopedom(user.Classids,classid.ToString()))
				sql="select * from ANclass where classid="+classid+" order by norderid";
			else if(user.Nclassids=="")
				sql="select top 1 * from ANclass where nclassid is null";
			else
				sql="select * from ANclass where classid="+classid+" and nclassid in ("+user.Nclassids+") order by norderid";
			myCommand.CommandText=sql;
			DataSet ds=new DataSet();
			myAdapter.Fill(ds,"ANclass");
			// Only whole-class users get the extra "no subclass" entry with value 0, and it is
			// appended last.
			if(user.HavePopedom(user.Classids,classid.ToString()))
			{
				DataRow dr=ds.Tables[0].NewRow();
				dr["Nclass"]="→ 无二级分类";
				dr["NclassID"]=0;
				ds.Tables[0].Rows.Add(dr);
			}
			NClassID.DataSource=ds;
			NClassID.DataTextField="Nclass";
			NClassID.DataValueField="NclassID";
			NClassID.DataBind();
		}

		public void Submit_OnClick(Object sender, EventArgs E)//更新新闻处理
		{
			if(!Page.IsValid)
				return;
			myLabel.Visible=true;
			myLabel.Style["text-align"]="center";
			// Upload carries a comma-separated list of uploaded paths. Empty entries are skipped
			// in both loops.
			string tempfiles=Upload.Value;
			string[] files=tempfiles.Split(',');
			int oldclassid,oldnclassid;
			bool oldimgnews;
			int topicid;
			string img,html,headline,highlight,title,content,classid,nclassid,nkey,writer,writefrom,summary;
			// Flags become the literals 1 or 0, placed directly into the update text.
			if(Htmlable.Checked==true)
				html="1";
			else
				html="0";
			if(Headline.Checked==true)
				headline="1";
			else
				headline="0";
			if(HighLight.Checked==true)
				highlight="1";
			else
				highlight="0";
			if(TitleImg.Value=="")
				img="0";
			else
				img="1";
			// Text fields are HtmlEncoded, passed through SqlEncode and quoted. Content only has
			// its quotes doubled.
			title="'"+Talradex.Encode.Encode.SqlEncode(Server.HtmlEncode(Title.Value))+"'";
			if(ClearCss.Checked==true)
				content="'"+Talradex.Encode.Encode.ClearCss(Body.Value).Replace("'","''")+"'";
			else
				content="'"+Body.Value.Replace("'","''")+"'";
			classid=ClassID.SelectedItem.Value;
			nclassid=NClassID.SelectedItem.Value;
			nkey="'"+Talradex.Encode.Encode.SqlEncode(Server.HtmlEncode(Key.Value))+"'";
			writer="'"+Talradex.Encode.Encode.SqlEncode(Server.HtmlEncode(Author.Value))+"'";
			writefrom="'"+Talradex.Encode.Encode.SqlEncode(Server.HtmlEncode(Source.Value))+"'";
			string titleimg=Talradex.Encode.Encode.SqlEncode(Server.HtmlEncode(TitleImg.Value));

			//移动文件
			for(int i=0;i<files.Length;i++)
			{
				//判断文件是否有(只处理上传目录中的临时文件)
				if(files[i]=="")
				{
					continue;
				}
				// A file is kept only if it exists, its name starts with temp_ and its directory
				// is the mapped upload path. Otherwise it is blanked so no upload row is inserted
				// for it.
				if(!File.Exists(Server.MapPath(files[i])) || !Path.GetFileName(files[i]).StartsWith("temp_") || Path.GetDirectoryName(Server.MapPath(files[i]))!=Server.MapPath(myConst.UploadPath))
				{
					files[i]="";
				}
				else
				{
					// Every "temp_" in the path is removed, e.g. /up/temp_a.jpg becomes /up/a.jpg.
					string newFile=files[i].Replace("temp_","");
					// The title image takes precedence over body use. Body.Value is also rewritten
					// so the unused-file check further down sees the new name.
					if(titleimg==files[i])
					{
						titleimg=newFile;
						TitleImg.Value=newFile;
					}
					else if(content.IndexOf(files[i])>-1)
					{
						content=content.Replace(files[i],newFile);
						Body.Value=Body.Value.Replace(files[i],newFile);
					}
					else
					{
						// A temp file used by neither the title image nor the body is deleted, and
						// newFile is blanked so it is neither moved nor recorded.
						File.Delete(Server.MapPath(files[i]));
						newFile="";
					}
					if(newFile!="")
						File.Move(Server.MapPath(files[i]),Server.MapPath(newFile));
					files[i]=newFile;
				}
			}

			//-----------------如果有新的文件上传，相应的文件名会加上temp_,改变文件路径后取掉
			if(titleimg=="")
				titleimg="null";
			else
				titleimg="'"+titleimg+"'";
			if(Summary.Value=="")
				summary="null";
			else
				summary="'"+Summary.Value.Replace("'","''")+"'";
			// An empty group list is stored as SQL null.
			string groups=GetGroups();
			if(groups=="")
				groups="null";
			else
				groups="'"+groups+"'";
			// Convert.ToInt32 turns a missing field into 0.
			TopicID=Convert.ToInt32 (Request.Form["topicid"]);
			DataSet ds=new DataSet();
			// The statement is built here but executed last, after the counters are adjusted.
			string sql="update "+((id>0)?"article":"article_nc")
				+" set imgnews="+img+",title="+title+",content="+content
				+",summary="+summary
				+",classid="+classid+",nclassid="+nclassid+",topicid="+TopicID+",nkey="+nkey
				+",writer="+writer+",writefrom="+writefrom+",ishtml="+html+",headline="+headline
				+",titleimg="+titleimg+",highlight="+highlight+",permitGroups="+groups
				+" where articleid="+(id>0?id:ncid);
			try
			{
				//取出原纪录值
				myCommand.CommandText="select classid,nclassiD,imgnews,topicid,userid from "+((id>0)?"article":"article_nc")+" where articleid="+(id>0?id:ncid);
				myReader=myCommand.ExecuteReader();
				if(!myReader.Read())
				{
					myReader.Close();
					myLabel.Text="您要修改的新闻不存在!";
					myConnection.Close();
					return;
				}
				oldclassid=myReader.GetInt32(0);
				oldnclassid=myReader.GetInt32(1);
				oldimgnews=myReader.GetBoolean (2);
				topicid=myReader.GetInt32(3);
				//无修改权限时不保存
				if(user.ID!=myReader.GetInt32(4))
					if(!user.HavePopedom(user.Popedom,"chgnews") || (!user.HavePopedom(user.Classids,oldclassid.ToString()) && !user.HavePopedom(user.Nclassids,oldnclassid.ToString())))
					{
						myReader.Close();
						myLabel.Text="您没有修改这条新闻的权限!";
						return;
					}
				myReader.Close();
				//删除没用到的文件
				myCommand.CommandText="select path, id from upload where "+((id>0)?"articleid="+id:"articleid_nc="+ncid);
				myAdapter.Fill(ds,"upload");
				foreach(DataRow dr in ds.Tables["upload"].Rows)
				{
					string path=dr["path"].ToString();
					int delid=(int)dr["id"];
					//当该文件不用时
					if(path!="" && path!=TitleImg.Value && Body.Value.IndexOf(path)<0)
						{
							File.Delete(Server.MapPath(path));
							myCommand.CommandText="delete from upload where id="+delid;
							myCommand.ExecuteNonQuery();
						}
				}
			
				//插入新加的文件
				if(files.Length>0)
				{
					foreach(string file in files)
					{
						if(file=="")
						{
							continue;
						}
						myCommand.CommandText="insert into upload (path, "+((id>0)?"articleid":"articleid_nc")+") values('"
							+file.Replace("'","''")+"',"+((id>0)?id:ncid)+")";
						myCommand.ExecuteNonQuery();
					}
				}
				// Class, subclass, topic and image-news counters are kept only for the article
				// table.
				if(id>0)
				{
					//新闻数目增减
					if(oldclassid!=int.Parse(ClassID.SelectedItem.Value))
					{
						if(oldimgnews)
						{
							myCommand.CommandText="update Aclass set imgnewsNum=imgnewsNum-1 where classID="+oldclassid;
							myCommand.ExecuteNonQuery();
						}
						else
						{
							myCommand.CommandText="update Aclass set articleNum=articleNum-1 where classID="+oldclassid;
							
							myCommand.ExecuteNonQuery();
						}
						if(TitleImg.Value!="")
						{
							myCommand.CommandText="update Aclass set imgnewsNum=imgnewsNum+1 where classID="+ClassID.SelectedItem.Value;
							myCommand.ExecuteNonQuery();
						}
						else
						{
							myCommand.CommandText="update Aclass set articleNum=articleNum+1 where classID="+ClassID.SelectedItem.Value;
							myCommand.ExecuteNonQuery();
						}
					}
					else
					{
						// Within the same class, one unit moves between buckets only when the
						// image state flips.
						if(oldimgnews && TitleImg.Value=="")
						{
							myCommand.CommandText="update Aclass set imgnewsNum=imgnewsNum-1,articlenum=articlenum+1 where classID="+oldclassid;
							myCommand.ExecuteNonQuery();
						}
						if(!oldimgnews && TitleImg.Value!="")
						{
							myCommand.CommandText="update Aclass set articleNum=articleNum-1,imgnewsnum=imgnewsnum+1 where classID="+oldclassid;
							myCommand.ExecuteNonQuery();
						}
					}
					if(oldnclassid!=int.Parse(NClassID.SelectedItem.Value))
					{
						myCommand.CommandText="update ANclass set NarticleNum=NarticleNum-1 where NclassID="+oldnclassid;
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="update ANclass set NarticleNum=NarticleNum+1 where NclassID="+NClassID.SelectedItem.Value;
						myCommand.ExecuteNonQuery();
					}
					//专题数目增减
					if(topicid!=TopicID)
					{
						myCommand.CommandText="update Atopic set newsnum=newsnum+1 where topicid="+TopicID;
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="update Atopic set newsnum=newsnum-1 where topicid="+topicid;
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="select topic from Atopic where topicid="+TopicID;
						myReader=myCommand.ExecuteReader();
						if(myReader.Read())
							Topic=myReader.GetString(0);
						myReader.Close();
					}
					//图片新闻总数增减
					if(oldimgnews && TitleImg.Value=="")
					{
						myCommand.CommandText="update const set imgnewsNum=imgnewsNum-1";
						myCommand.ExecuteNonQuery();
					}
					if(!oldimgnews && TitleImg.Value!="")
					{
						myCommand.CommandText="update const set imgnewsNum=imgnewsNum+1";
						myCommand.ExecuteNonQuery();
					}
					//更新分类更新时间
					myCommand.CommandText="update Aclass set lastupdate='"+DateTime.Now+"' where classid in("+ClassID.SelectedItem.Value+","+oldclassid+")";
					myCommand.ExecuteNonQuery();
					myCommand.CommandText="update Anclass set lastupdate='"+DateTime.Now+"' where nclassid in("+NClassID.SelectedItem.Value+","+oldnclassid+")";
					myCommand.ExecuteNonQuery();
				}
			
				myCommand.CommandText=sql;
				myCommand.ExecuteNonQuery();
				myLabel.Text="新闻修改成功!";
                // Runs only after the update has succeeded.
                ClearCache("article");
			}
			catch(Exception ex)
			{
				// Any failure hides the form and shows the exception message.
				myForm.Visible=false;
				myLabel.Text="发生错误<br>原因:"+ex.Message;
			}
		}
		/// <summary>
		/// Checks each group whose id appears as a whole token in the stored list. For "2,13", the
		/// pattern for id 3 fails because 3 follows 1, not a non-word character, so only ids 2 and
		/// 13 are checked.
		/// </summary>
		private void BindGroups(string permitGroups)//绑定授权浏览用户组
		{
			myCommand.CommandText="select id,name from groups";
			myReader=myCommand.ExecuteReader();
			PermitGroups.DataSource=myReader;
			PermitGroups.DataTextField="name";
			PermitGroups.DataValueField="id";
			PermitGroups.DataBind();
			myReader.Close();
			foreach(ListItem li in this.PermitGroups.Items)
			{
				string s="^(.+\\W)*"+li.Value+"(\\W.+)*$";
				if(Regex.IsMatch(permitGroups,s))
					li.Selected=true;
			}
		}
		public string GetGroups()//获取授权浏览用户组列表
		{
			// Returns selected ids joined by commas, or an empty string when none are selected.
			string s="";
			foreach(ListItem li in PermitGroups.Items)
			{
				if(li.Selected)
					if(s=="")
						s+=li.Value;
					else
						s+=","+li.Value;
			}
			return s;
		}
		public void Summary_validation(Object source,ServerValidateEventArgs arguments)
		{
			// Summaries over 200 characters fail validation, so Submit_OnClick returns before
			// saving.
			arguments.IsValid=(arguments.Value.Length<=200);
		}
		public void Preview_OnClick(Object sender, EventArgs e)
		{
			mainPanel.Visible=false;
			NoPreview.Visible=true;
			myLabel.Visible=true;
			// HTML bodies are decoded, optionally after ClearCss; others are converted with
			// UbbCode. The two placeholders are replaced with the configured ad and a rule.
			// Nothing is saved.
			myLabel.Text="<center class=atitle>"+Talradex.Encode.Encode.HtmlEncode(Title.Value)+"</center><br>";
			myLabel.Text+="<div class=content style='width:95%;text-align:left'>";
			if(this.Htmlable.Checked==true)
				if(ClearCss.Checked)
					myLabel.Text+=Talradex.Encode.Encode.HtmlDecode(Talradex.Encode.Encode.ClearCss(this.Body.Value));
				else
					myLabel.Text+=Talradex.Encode.Encode.HtmlDecode(Body.Value);
			else
				myLabel.Text+=Talradex.Encode.Encode.UbbCode(Body.Value);
			myLabel.Text=myLabel.Text.Replace("[dvnews_ad]",myConst.NewsAd);
			myLabel.Text=myLabel.Text.Replace("[dvnews_page]","<hr width='98%' size=2 align=center>");
			myLabel.Text+="</div>";
		}
		public void NoPreview_OnClick(Object sender, EventArgs e)
		{
			// Restores the edit panel and clears the preview output.
			mainPanel.Visible=true;
			this.NoPreview.Visible=false;
			myLabel.Visible=false;
			myLabel.Text="";

		}
		
	}
}

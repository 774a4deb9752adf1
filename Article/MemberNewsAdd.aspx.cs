/*
 * Lets a logged-in member submit a news article and preview it before sending. Page_Load shows the
 * form only to logged-in members and fills the category list, and ClassID_Chang refills the
 * subcategory list. Submit_OnClick keeps or deletes the uploaded temporary files, inserts the
 * article row and then records its uploads. The new row's identity reaches Submit_OnClick through
 * newID, which OnRowUpdated sets while the adapter update runs. Every query uses the inherited
 * shared command and adapter, so each step sets CommandText before it fills or executes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web; 
using System.Web.UI; 
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Article
{
	public class MemberNewsAdd : BasePage
	{

		public HtmlForm 			myForm;
		public DropDownList 		ClassID,NClassID;
		public HtmlInputText		Title,TitleImg;
		public HtmlTextArea 		Body,Summary;
		public HtmlInputText		Key,Author,Source;
		public CheckBox 			Htmlable,ClearCss;
		public Label				myLabel;
		public Panel 				mainPanel;
		public Button 				NoPreview;
		public HtmlInputHidden 		Upload;
		public Talradex.Member.Member theMember;

		/// <summary>
		/// Stays 0 unless OnRowUpdated reads an identity after an insert, and 0 makes
		/// Submit_OnClick skip writing upload rows.
		/// </summary>
		public int newID=0;


        public void Page_Load(Object sender, EventArgs e)
        {
			InitPage();
			InitConst();
			InitStyle();
			//初始化会员对象

			theMember =NewMember();
			// A visitor who is not logged in sees only the message, and Submit_OnClick checks
			// Loged again before it writes anything.
			if (!theMember.Loged)
			{
				mainPanel.Visible=false;
				myLabel.Visible=true;
				myLabel.Text="未登陆会员不能推荐新闻";
			}
			else
			{
				myLabel.Visible=false;
				// The lists are bound only on the first request, so on postbacks view state keeps
				// the member's selection.
				if (!Page.IsPostBack)
				{
					string sql = "select * from Aclass order by orderid";
					myCommand.CommandText= sql;
					DataSet ds = new DataSet();
					myAdapter.Fill(ds,"Aclass");
					ClassID.DataSource = ds;
					ClassID.DataTextField="class";
					ClassID.DataValueField="classid";
					ClassID.DataBind();
					//绑定二级菜单
					//默认第一个为一级栏目
					if (ds.Tables[0].Rows.Count > 0)
						NClassDataBind((int)ds.Tables[0].Rows[0]["classid"]);
				}
			}
        }

		public  void ClassID_Chang(object sender,System.EventArgs e)
		{
			//绑定二级菜单
			int mclassid = System.Convert.ToInt32 (ClassID.SelectedItem.Value);
			NClassDataBind(mclassid);
		}


		public  void NClassDataBind(int classid)
		{
			string sql = "select * from ANclass where classid="+classid+" order by norderid";
			myCommand.CommandText= sql;
			DataSet ds = new DataSet();
			myAdapter.Fill(ds,"ANclass");
			// Appends a "no subcategory" row with id 0 after the real rows, so the list is never
			// empty and 0 stands for no subcategory.
			DataRow newRow = ds.Tables[0].NewRow();
			newRow["Nclass"]="→ 无二级分类";
			newRow["NclassID"]=0;
			ds.Tables[0].Rows.Add(newRow);
			NClassID.DataSource = ds;
			NClassID.DataTextField="Nclass";
			NClassID.DataValueField="NclassID";
			NClassID.DataBind();
			return ;
		}
		public void Submit_OnClick(Object sender, EventArgs E) 
		{		

			if (Page.IsValid && theMember.Loged)
			{
				string UploadList=Upload.Value;

				int        classid,nclassid;
				int        topicid;
				string      body;
				string      titleimg=TitleImg.Value; 
				string      sql;
				string[] UpArray =UploadList.Split(',');
				DataSet ds = new DataSet();
				//将Upload的值分割到数组中

				//显示错误消息用的
				myLabel.Visible=true;
				
				//添加新记录
				//写入CommandBuilder，以便自动产生回应事件
				OleDbCommandBuilder thisCommandBuilder = new OleDbCommandBuilder();
				// With the builder attached, the adapter can build its insert command from the
				// schema of the select that is set later.
				thisCommandBuilder.DataAdapter = myAdapter;

				classid=int.Parse(ClassID.SelectedItem.Value);
				nclassid=int.Parse(NClassID.SelectedItem.Value);
				// TopicID comes from the raw form, and int.Parse here sits outside the try, so a
				// missing or non-numeric value throws out of the handler.
				topicid=int.Parse(Request.Form["TopicID"]);

				if (ClearCss.Checked)
					body = Talradex.Encode.Encode.ClearCss(Body.Value); /*去除浏览器特有的标记*/
				else
					body= Body.Value;
				
				// For example, with "up/temp_a.jpg,,up/temp_b.jpg", where a is the title image and
				// b is absent from the body, a is moved to "up/a.jpg", b is deleted and the array
				// ends as "up/a.jpg", "", "".
				for(int i= 0; i< UpArray.Length; i++) 
				{
					
					// An entry is kept only if the file exists, its name starts with "temp_" and
					// it sits in the configured upload directory; any other entry is blanked.
					if (UpArray[i] == "")
						continue;
						//对已有内容的结果进行处理
					if (!System.IO.File.Exists(Server.MapPath(UpArray[i])) || !System.IO.Path.GetFileName(UpArray[i]).StartsWith("temp_") || System.IO.Path.GetDirectoryName(Server.MapPath(UpArray[i]))!=Server.MapPath(myConst.UploadPath))
					{
						//如果这个文件不存在或不是上传目录中的临时文件，就在数组中置空
						UpArray[i]="";
					}
					else
					{
						//如果找到了这个文件，将数据库文件处理
						//去掉temp_
						string newFile = UpArray[i].Replace("temp_","");
						//判断上传的资料是图片按钮还是内容按钮
						if (titleimg== UpArray[i])
						{
							//如果找到titleimg代表是title图片
							//记录图片的位置
							titleimg = newFile;
						}
						else
						{
							// References in the body are rewritten to the final name so the stored
							// content points at the moved file.
							if (body.IndexOf(UpArray[i]) > -1 )
							{
								//在正文中找到了内容
								body=body.Replace(UpArray[i],newFile);
							}
							else
							{
								// An upload that is neither the title image nor used in the body
								// is deleted, and its entry is cleared so no upload row is written
								// for it.
								System.IO.File.Delete(Server.MapPath(UpArray[i]));
								newFile="";
							}
						}
						if (newFile !="")
							System.IO.File.Move(Server.MapPath(UpArray[i]),Server.MapPath(newFile)); 
						// After the loop the array holds only final paths or blanks, and the later
						// insert loop uses these.
						UpArray[i]= newFile;
					}


				}

				
				sql="select title,content,summary,classid,nclassid,topicid,Nkey,writer,isHtml,writefrom,imgNews,titleImg,memberid  from article_nc";
				myCommand.CommandText= sql;

				// The schema must be refreshed after CommandText changes so the generated insert
				// matches the article_nc columns.
				thisCommandBuilder.RefreshSchema();

				//创建一个表增加到DataSet中

				myAdapter.Fill(ds,"article");
	
				DataRow newRow = ds.Tables["article"].NewRow();
				
				// The title, key, writer, source and title image are HTML-encoded, but the body is
				// stored as given.
				newRow["title"]= Server.HtmlEncode(Title.Value);
				newRow["content"]= body;
				if (Summary.Value!="")
					newRow["summary"] = Summary.Value;
				else
					newRow["summary"]= System.DBNull.Value;

				newRow["classid"]=classid;
				newRow["nclassid"]=nclassid;
				newRow["topicid"]	 =topicid;
				//设定新闻关键词

				if (Key.Value!="")
				{
					newRow["nkey"]= Server.HtmlEncode(Key.Value);
				}
				else
					newRow["nkey"]=System.DBNull.Value;
				//设定编者
				if (Author.Value!="")
				{
					newRow["writer"] = Server.HtmlEncode(Author.Value);
				}
				else
					newRow["writer"] = System.DBNull.Value;
				if(Htmlable.Checked)
					newRow["ishtml"]=1;
				else
					newRow["ishtml"]=0;
				// An empty source leaves writefrom at the new row's default value.
				if (Source.Value!="")
				{
					newRow["writefrom"]=Server.HtmlEncode(Source.Value);
				}
				if (titleimg=="")
				{
					newRow["imgnews"]=0;
					newRow["titleimg"]= System.DBNull.Value;
				}
				else
				{
					newRow["imgnews"]=1;
					newRow["titleimg"] = Server.HtmlEncode(titleimg);
				}
				newRow["memberid"] = theMember.ID;

				ds.Tables["article"].Rows.Add(newRow);

				try
				{

					// The handler must be attached before Update so newID is set when the upload
					// rows are inserted.
					myAdapter.RowUpdated += new OleDbRowUpdatedEventHandler(this.OnRowUpdated);
				
					myAdapter.Update(ds,"article");
					//上传文件处理程序
					if (UpArray.Length >0 && newID >0 )
					{
						foreach(string upload in UpArray) 
						{
							if (upload =="")
								continue;
							// OLE DB binds "?" placeholders by position, so the parameters must be
							// added in this order.
							myCommand.CommandText="insert into upload (path, articleid_nc) values(?,?)";
							myCommand.Parameters.Clear();
							myCommand.Parameters.AddWithValue("@path", upload);
							myCommand.Parameters.AddWithValue("@articleid_nc", newID);
							myCommand.ExecuteNonQuery();
							myCommand.Parameters.Clear();
						}
					}
					//处理增加隐藏新闻的设定
					myCommand.CommandText="update const set hiddenNum=hiddenNum+1";
					// Counts one more hidden article in the const table for each successful
					// submission.
					myCommand.ExecuteNonQuery();


					//恢复提交表单
					Htmlable.Checked=false;
					TitleImg.Value="";
					Title.Value="";
					Body.Value="";
					Summary.Value="";
					Key.Value="";
					Author.Attributes["onfocus"] = "javascript:this.select();";
					Source.Attributes["onfocus"] = "javascript:this.select();";
					myLabel.Text="添加新闻成功!";
				}
				catch(Exception ex)
				{
					// File moves and deletions happened before this try, so they stay done even
					// when the insert fails.
					myLabel.Text="发生错误<br>原因:" 
						+ ex.Message ; 
				}
			}
		}

		public void Summary_validation(object source , ServerValidateEventArgs arguments )
		{
			// Limits the summary to 200 characters, and Submit_OnClick proceeds only when
			// Page.IsValid holds.
			arguments.IsValid = 
			(arguments.Value.Length <=200);
		}

		public void Preview_OnClick(object sender, EventArgs e)
		{
			mainPanel.Visible=false;
			NoPreview.Visible = true;
			myLabel.Style["text-align"]="left";
			myLabel.Visible=true;

			myLabel.Text ="<center class=atitle>" + Talradex.Encode.Encode.HtmlEncode(Title.Value) + "</center><br>";
			myLabel.Text+="<div class=content style='width=95%;text-align:left'>";
			// In HTML mode the body is decoded as markup and, if ClearCss is checked, cleaned
			// first; otherwise it goes through UBB conversion.
			if (Htmlable.Checked)
				//ClearCss可控制clearcss是否被使用。
				if (ClearCss.Checked)
					myLabel.Text+=Talradex.Encode.Encode.HtmlDecode(Talradex.Encode.Encode.ClearCss(Body.Value));
				else
					myLabel.Text+=Talradex.Encode.Encode.HtmlDecode(Body.Value);
			else
				myLabel.Text+=Talradex.Encode.Encode.UbbCode(Body.Value);
			//片断管理
			myLabel.Text=myLabel.Text.Replace("[dvnews_ad]" , myConst.NewsAd);
			//实现了分页
			myLabel.Text=myLabel.Text.Replace("[dvnews_page]" , "<hr width='98%' size=2 align=center>");		
			myLabel.Text+="</div>";
		}

		public void NoPreview_OnClick(object sender, EventArgs e)
		{
			mainPanel.Visible=true;
			NoPreview.Visible=false;
			myLabel.Style["text-align"]="center";
			myLabel.Visible=false;
			myLabel.Text="";
		}

		protected void OnRowUpdated(object sender, OleDbRowUpdatedEventArgs args)
		{
			// This overwrites the shared command text, and the identity is read only for insert
			// statements.
			myCommand.CommandText="SELECT @@IDENTITY";
			if (args.StatementType== System.Data.StatementType.Insert)
				//使用ExecuteScalar执行查询语句来回应
				newID=(int)myCommand.ExecuteScalar();
		}		
    }
}

/*
 * Serves the admin form that creates an article. On first load it fills the first-level class list
 * from Aclass, the second-level list for the first class, and the permitted-groups checklist. On
 * submit it keeps the uploaded temp_ files that the title image or body use and deletes the rest.
 * It then inserts the row into article, or into article_nc when the user lacks the addnchk right.
 * OnRowUpdated stores the new row's identity in newID, which the upload rows depend on. The
 * preview handlers switch between the edit panel and a rendered preview in myLabel.
 */
namespace Article.Admin
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.IO;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Talradex;

	public class ArticleAdd : Admin.BasePage
	{
		public HtmlForm myForm;
		public DropDownList ClassID,NClassID;
		public HtmlInputText Title,TitleImg;
		public HtmlTextArea Body,Summary;
		public HtmlInputText Key,Author,Source;
		public CheckBox Htmlable,Headline,HighLight,ClearCss;
		public Label myLabel;
		public Panel mainPanel;
		public Button NoPreview;
		public CheckBoxList PermitGroups;
		public HtmlInputHidden Upload;
		/// <summary>
		/// Stays 0 until OnRowUpdated sees an insert; upload rows are written only when it is
		/// positive.
		/// </summary>
		public int newID = 0;

		public void Page_Load(Object sender, EventArgs e)
		{
			// Users without the addnews right get nothing rendered; the page is hidden rather than
			// redirected.
			if (!user.HavePopedom(user.Popedom, "addnews")) Page.Visible = false;
			if (!Page.IsPostBack)
			{
				string strSQL = "select * from Aclass order by orderid";
				myCommand.CommandText = strSQL;
				DataSet myDataSet = new DataSet();
				myAdapter.Fill(myDataSet, "Aclass");

				ClassID.DataSource = myDataSet;
				ClassID.DataTextField = "class";
				ClassID.DataValueField = "classid";
				ClassID.DataBind();
				// Only the first class's subclasses are bound, matching the list's default
				// selection; with no classes NClassID stays unbound.
				if (myDataSet.Tables[0].Rows.Count > 0) NClassDataBind((int)myDataSet.Tables[0].Rows[0]["classid"]);
				BindGroups();
			}
		}
		public void ClassID_Chang(Object sender, EventArgs e)
		{
			NClassDataBind(Convert.ToInt32(ClassID.SelectedItem.Value));
		}
		public void NClassDataBind(int classid)
		{
			string strSQL;
			// Three cases. Rights on the whole class list all its subclasses. An empty Nclassids
			// selects at most one row whose nclassid is null. Otherwise the comma list in
			// Nclassids limits the subclasses through IN.
			if (user.HavePopedom(user.Classids, classid.ToString()))
				strSQL = "select * from ANclass where classid=" + classid + " order by norderid";
			else if (user.Nclassids == "")
				strSQL = "select top 1 * from Anclass where nclassid is null";
			else
				strSQL = "select * from ANclass where classid=" + classid + " and nclassid in (" + user.Nclassids + ") order by norderid";

			myCommand.CommandText = strSQL;
			DataSet myDataSet = new DataSet();
			myAdapter.Fill(myDataSet, "ANclass");

			// Users with class-wide rights also get a value-0 entry meaning no subclass;
			// Submit_OnClick skips the Anclass counter for 0.
			if (user.HavePopedom(user.Classids, classid.ToString()))
			{
				DataRow myRecord = myDataSet.Tables[0].NewRow();
				myRecord["Nclass"] = "→ 无二级分类";
				myRecord["NclassID"] = 0;
				myDataSet.Tables[0].Rows.Add(myRecord);
			}

			NClassID.DataSource = myDataSet;
			NClassID.DataTextField = "Nclass";
			NClassID.DataValueField = "NclassID";
			NClassID.DataBind();
		}

		public void Submit_OnClick(Object sender, EventArgs E)
		{
			if (Page.IsValid == true)
			{
				string Upfile = Upload.Value;
				string strSQL;
				int iClassID,iNClassID,iTopicID;
				string Content,sTitleImg;
				// Upload holds comma-separated virtual paths; for example "a,,b" gives an empty
				// middle entry that the loop skips.
				string[] files = Upfile.Split(',');
				DataSet myDataSet = new DataSet();

				myLabel.Visible = true;
                bool iHidden;
				// iHidden routes the article to article_nc and the upload link to articleid_nc
				// instead of articleid.
				if (user.HavePopedom(user.Popedom, "addnchk")) iHidden = false; else iHidden = true;

				iClassID = int.Parse(ClassID.SelectedItem.Value);
				iNClassID = int.Parse(NClassID.SelectedItem.Value);
				// TopicID is a raw form field rather than a server control; a missing or
				// non-numeric value throws here, before the try block.
				iTopicID = int.Parse(Request.Form["TopicID"]);
				sTitleImg = TitleImg.Value;

				if (ClearCss.Checked)
					Content = Talradex.Encode.Encode.ClearCss(Body.Value);
				else
					Content = Body.Value;

				//分析内容变量并删除无用文件(只处理上传目录中的临时文件)
				for (int i=0;i<files.Length;i++)
				{
					if (files[i] == "") continue;
					// Entries that don't exist, lack the temp_ prefix or lie outside the upload
					// folder are blanked, so they are neither moved nor recorded.
					if (!File.Exists(Server.MapPath(files[i])) || !Path.GetFileName(files[i]).StartsWith("temp_") || Path.GetDirectoryName(Server.MapPath(files[i])) != Server.MapPath(myConst.UploadPath))
						files[i] = "";
					else
					{
						// For example, /up/temp_x.jpg becomes /up/x.jpg.
						string newFile = files[i].Replace("temp_","");
						// A file kept as the title image or found in the body is renamed on disk;
						// any other file is deleted and its entry blanked.
						if (sTitleImg == files[i])
							sTitleImg = newFile;
						else if (Content.IndexOf(files[i])>-1)
							Content = Content.Replace(files[i],newFile);
						else
						{
							File.Delete(Server.MapPath(files[i]));
							newFile = "";
						}
						if (newFile != "") File.Move(Server.MapPath(files[i]),Server.MapPath(newFile));
						files[i] = newFile;
					}
				}
			

				// articleid=0 returns an empty table used only for its schema; RefreshSchema lets
				// the command builder generate the insert for this column list.
				strSQL = "select title,content,summary,classid,nclassid,topicid,Nkey,writer,isHtml,headline,writefrom,imgNews,titleImg,userid, highlight, permitgroups from ";
				if (iHidden)
					strSQL += " article_nc where articleid=0";
				else
					strSQL += " article where articleid=0";

				myCommand.CommandText = strSQL;
				myAdapter.Fill(myDataSet,"article");
				myCB.RefreshSchema();
				DataRow myRecord = myDataSet.Tables["article"].NewRow();
				myRecord["title"] = Server.HtmlEncode(Title.Value);
				myRecord["content"] = Content;
				if (Summary.Value != "")
					myRecord["summary"] = Summary.Value;
				else 
					myRecord["summary"] = null;
				myRecord["classid"] = iClassID;
				myRecord["nclassid"] = iNClassID;
				myRecord["topicid"] = iTopicID;
				if (Key.Value != "")
					myRecord["nkey"] = Server.HtmlEncode(Key.Value);
				else
					myRecord["nkey"] = null;
				if (Author.Value != "")
					myRecord["writer"] = Server.HtmlEncode(Author.Value);
				else
					myRecord["writer"] = null;
				if (Htmlable.Checked)
					myRecord["ishtml"] = 1;
				else myRecord["ishtml"] = 0;
				if (Headline.Checked)
					myRecord["headline"] = 1;
				else
					myRecord["headline"] = 0;
				if (Source.Value != "") myRecord["writefrom"] = Server.HtmlEncode(Source.Value);
				// imgnews records whether a title image survived the upload pass; it later decides
				// which class counter is bumped.
				if (sTitleImg == "")
				{
					myRecord["imgnews"] = 0;
					myRecord["titleimg"] = null;
				}
				else
				{
					myRecord["imgnews"] = 1;
					myRecord["titleimg"] = Server.HtmlEncode(sTitleImg);
				}
				myRecord["userid"] = user.ID;
				if (HighLight.Checked)
					myRecord["highlight"] = 1;
				else
					myRecord["highlight"] = 0;
				string groups = GetGroups();
				if (groups != "") myRecord["permitGroups"] = groups; else myRecord["permitGroups"] = null;

				myDataSet.Tables["article"].Rows.Add(myRecord);

				try
				{
					// The handler runs after each row the adapter writes, so newID is set before
					// the upload inserts below need it.
					myAdapter.RowUpdated += new OleDbRowUpdatedEventHandler(this.OnRowUpdated);
					myAdapter.Update(myDataSet,"article");
					

					if (files.Length>0 && newID>0)
					{
						foreach (string file in files)
						{
							if (file == "") continue;
							// The path goes in as a parameter and is removed after each execute,
							// so each statement carries exactly one parameter.
							myCommand.CommandText = "insert into upload (path, " + (iHidden?"articleid_nc":"articleid") + ") values(?,"+newID+")";
							OleDbParameter pathParam = myCommand.Parameters.AddWithValue("@path", file);
							myCommand.ExecuteNonQuery();
							myCommand.Parameters.Remove(pathParam);
						}
					}

					// Published articles bump several counters: the site total, the class's image
					// or plain count, the subclass and topic counts when nonzero, and the author's
					// addnum. Hidden articles only bump hiddenNum.
					if (!iHidden)
					{
						myCommand.CommandText = "update const set articleNum=articleNum+1";
						myCommand.ExecuteNonQuery();

						if (sTitleImg != "")
						{
							myCommand.CommandText = "update const set imgNewsNum=imgNewsNum+1";
							myCommand.ExecuteNonQuery();
							myCommand.CommandText = "update Aclass set imgNewsNum=imgNewsNum+1, lastupdate='"+DateTime.Now+"' where classid="+iClassID;
							myCommand.ExecuteNonQuery();
						}
						else
						{
							myCommand.CommandText = "update Aclass set articleNum=articleNum+1, lastupdate='"+DateTime.Now+"' where classID="+iClassID;
							myCommand.ExecuteNonQuery();
						}
						if (iNClassID>0)
						{
							myCommand.CommandText = "update Anclass set narticlenum=narticlenum+1, lastupdate='"+DateTime.Now+"' where nclassid="+iNClassID;
							myCommand.ExecuteNonQuery();
						}
						if (iTopicID>0)
						{
							myCommand.CommandText = "update Atopic set newsnum=newsnum+1 where topicid="+iTopicID;
							myCommand.ExecuteNonQuery();
						}
						ClearCache("article");
						myCommand.CommandText = "update Admin set addnum=addnum+1 where id="+user.ID;
						myCommand.ExecuteNonQuery();
					}
					else
					{
						myCommand.CommandText = "update const set hiddenNum=hiddenNum+1";
						myCommand.ExecuteNonQuery();
					}


					// After success the fields are reset, but Author and Source keep their values
					// and select all text on focus for quick reuse.
					Htmlable.Checked = false;
					Headline.Checked = false;
					HighLight.Checked = false;
					TitleImg.Value = "";
					Title.Value = "";
					Body.Value = "";
					Summary.Value = "";
					Key.Value = "";
					Author.Attributes["onfocus"] = "javascript:this.select();";
					Source.Attributes["onfocus"] = "javascript:this.select();";
					myLabel.Text = "添加新闻成功!";
				}
				catch(Exception ex)
				{
					// Errors from the insert or any later statement land here; file moves and
					// deletions made before the try have already happened.
					myLabel.Text = "发生错误<br>原因:" + ex.Message;
				}
			}
		}
		private void BindGroups()
		{
			myCommand.CommandText = "select id,name from groups";
			// The reader is bound straight to the checklist, so the query runs once, on first
			// load.
			myReader = myCommand.ExecuteReader();
			PermitGroups.DataSource = myReader;
			PermitGroups.DataTextField = "name";
			PermitGroups.DataValueField = "id";
			PermitGroups.DataBind();

		}
		protected void OnRowUpdated(object sender, OleDbRowUpdatedEventArgs args)
		{
			// CommandText is overwritten here, so every command after Update sets its own text
			// before running. Only Insert statements assign newID.
			myCommand.CommandText  = "SELECT @@IDENTITY";
			if (args.StatementType == StatementType.Insert) newID = (int)myCommand.ExecuteScalar();
		}
		public string GetGroups()
		{
			// For example, selected groups 2 and 5 give "2,5"; no selection gives "", which is
			// stored as null.
			string ids="";
			foreach (ListItem li in PermitGroups.Items)
			if (li.Selected)
				if (ids == "")
					ids += li.Value;
				else
					ids = ids + "," + li.Value;
			return ids;
		}
		public void Summary_validation(Object source, ServerValidateEventArgs arguments)
		{
			// The summary may be at most 200 characters.
			arguments.IsValid = arguments.Value.Length <= 200;
		}
		public void Preview_OnClick(Object sender, EventArgs e)
		{
			mainPanel.Visible = false;
			NoPreview.Visible = true;
			myLabel.Style["text-align"] = "left";
			myLabel.Visible = true;
			myLabel.Text = "<center class=atitle>" + Talradex.Encode.Encode.HtmlEncode(Title.Value) + "</center><br>";
			myLabel.Text += "<div class=content style='width=95%;text-align:left'>";
			// In HTML mode the body is decoded, with CSS optionally stripped first; otherwise UBB
			// markup is converted. The ad and page-break placeholders are then replaced in the
			// whole preview.
			if (Htmlable.Checked)
				if (ClearCss.Checked)
					myLabel.Text += Talradex.Encode.Encode.HtmlDecode(Talradex.Encode.Encode.ClearCss(Body.Value));
				else
					myLabel.Text += Talradex.Encode.Encode.HtmlDecode(Body.Value);
			else
				myLabel.Text += Talradex.Encode.Encode.UbbCode(Body.Value);
			myLabel.Text = myLabel.Text.Replace("[dvnews_ad]",myConst.NewsAd);
			myLabel.Text = myLabel.Text.Replace("[dvnews_page]","<hr width='98%' size=2 align=center>");
			myLabel.Text += "</div>";
		}
		/// <summary>
		/// Restores the edit panel and clears the preview text so it does not reappear on the next
		/// postback.
		/// </summary>
		public void NoPreview_OnClick(Object sender, EventArgs e)
		{
			mainPanel.Visible = true;
			NoPreview.Visible = false;
			myLabel.Style["text-align"] = "center";
			myLabel.Visible = false;
			myLabel.Text = "";
		}
	}
}

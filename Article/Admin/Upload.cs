/*
 * An ASP.NET page that takes one uploaded file, checks its size and extension against limits from
 * myConst, saves it under a generated name and reports the result in myLabel. Page_Load hides the
 * page unless the user is an admin or a member resolved from a cookie by NewMember. Submit_OnClick
 * validates and saves the file, then calls WriteToParent. WriteToParent reads field ids from the
 * query string and the ticked addto options, may build a thumbnail with GetThumbnail, and writes a
 * script that fills fields in the opener window's form.
 */
using System;
using System.Drawing;
using Talradex.Member;

namespace Article.Admin
{
	public class Upload : BasePage
	{
		public System.Web.UI.HtmlControls.HtmlInputFile myFile;
		public System.Web.UI.WebControls.Label  myLabel;
		public System.Web.UI.WebControls.CheckBoxList  addto;
		public System.Web.UI.WebControls.TextBox aboutfile;

		protected Talradex.Member.Member theMember;
      
		public void Page_Load(Object sender,EventArgs E) 
		{
			myLabel.Text ="可上传文件类型:"+myConst.UploadType;
			// NewMember queries the database whenever the cookie holds both a name and a password.
			theMember=NewMember();
			if (!user.IsAdmin && !theMember.Loged) 
					Page.Visible=false;	
		}

		public void Submit_OnClick(Object sender,EventArgs E) 
		{
			//Read in the filename that was sent from the client

            string FileExtension = getFileType(myFile.PostedFile.FileName);//文件扩展名
			int FileSize=myFile.PostedFile.ContentLength;//文件大小
			string tmpFileName="temp_"+getRndName();	 //获取将来上传的文件名
            
			if (myFile.PostedFile.FileName=="")	  //没有选择文件
				myLabel.Text ="请选择上传文件！";
			else if(FileSize<1 || FileSize>1024*myConst.UploadSize)  // 文件大小是否满足要求
					myLabel.Text ="文件大小应小于"+myConst.UploadSize+"KB";
				else
				{
					bool typeflag=false;
					// Each configured entry is lowercased before comparing, but it is not trimmed,
					// so "jpg, gif" does not match "gif".
					string [] filelist=myConst.UploadType.Split(',');
					for(int i=0;i<filelist.Length;i++)
						if (FileExtension==filelist[i].ToLower())
						{
							typeflag=true;
							break;
						}
					if (!typeflag)
						myLabel.Text ="上传文件类型只能为:"+myConst.UploadType;
					else
					{
						//保存上传的文件
						myFile.PostedFile.SaveAs(MapPath(myConst.UploadPath)+"/"+tmpFileName+"."+FileExtension);
						//上传文件名
                        string UploadFile=myConst.UploadPath+"/"+tmpFileName+"."+FileExtension;

                        //显示
						myLabel.Text ="文件上传成功！<br>文件地址："+UploadFile+"<br>";

							//输出到父窗口
						if (WriteToParent(UploadFile))
							myLabel.Text +="上传文件已按您的选择添加到表单中";
						else
							myLabel.Text +="文件无法自动添加到表单中，请手动添加";
					}
				}
		}

		//获得指定文件名的小写扩展名
		private string getFileType(string s)
		{
			// For example, "photo.JPG" has length 9, so Substring(6,3) gives "JPG" and the method
			// returns "jpg".
			if(s.Length<5) return "";
              return s.Substring(s.Length-3,3).ToLower();
		}

		//获得预定义的文件名
		private string getRndName()
		{
			//使用当前时间作为文件名
			string tmpstr=DateTime.Now.ToString("yyMMddHHmm");
			// The name is a ten-digit minute timestamp plus a number from 1000 to 9998 (the upper
			// bound is exclusive), fourteen characters in all.
			Random ro=new Random();
			tmpstr+=ro.Next(1000,9999).ToString();
			return tmpstr;
		}

        //输出javascript代码至父窗口
		private bool WriteToParent(string file)
		{
			
			//获得相关预设值
			string formid=Request.QueryString["formid"]; 
			// All five values must be present, or the method returns false before writing
			// anything.
			string titleimgid=Request.QueryString["titleimgid"];
			string bodyid=Request.QueryString["bodyid"];
			string uploadid=Request.QueryString["uploadid"];
			string ishtml=Request.QueryString["ishtml"];
			
			//生成相关标记---------------
			string FileType=file.Substring(file.LastIndexOf(".")+1).ToLower();
			string pic="";		
			bool AddToBody=false;
			bool AddToTitleimg=false;
			bool AddToDown=false;
			bool NeedThumbnail=false;
			
			//检测用户选择-----------------
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			// Ticking "titleimg" also sets NeedThumbnail; item values other than the four listed
			// are ignored.
			for(int i=0;i<addto.Items.Count;i++)
				if (addto.Items[i].Selected)
					switch (addto.Items[i].Value)
					{
						case "img":
							AddToBody=true;
							break;
						case "titleimg":
							AddToTitleimg=true;
							NeedThumbnail=true;
							break;
						case "down":
							AddToDown=true;
							break;
                        case "thumbnail":
							NeedThumbnail=true;
							break;
					}
			
			//输出javascript-----------------
			if (!AddToBody && !AddToTitleimg && !AddToDown)
				return false;
			
			// Ticking only "thumbnail" still returns false, because it sets none of the three add
			// flags.
			if (formid==null || titleimgid==null || bodyid==null || ishtml==null || uploadid==null)
				return false;
			
			if (aboutfile.Text=="")
				aboutfile.Text="下载新闻附件";

     		// The else-if binds to the file-type test, so an swf file uses itself as pic only when
     		// a thumbnail was requested.
     		if (NeedThumbnail)
				if (FileType=="jpg" || FileType=="gif" || FileType=="bmp" || FileType=="png")
				{
					pic=GetThumbnail(file);
					if (pic!="")
						myLabel.Text +="缩略图地址："+pic+"<br>";
				}
				else if (FileType=="swf")
					pic=file;

			// formid must be rewritten first, because the three field expressions below are built
			// on it, giving opener.document["form"]["field"].
			formid="opener.document[\""+System.Web.HttpUtility.JavaScriptStringEncode(formid)+"\"]";
			bodyid=formid+"[\""+System.Web.HttpUtility.JavaScriptStringEncode(bodyid)+"\"]";
			titleimgid=formid+"[\""+System.Web.HttpUtility.JavaScriptStringEncode(titleimgid)+"\"]";
			uploadid=formid+"[\""+System.Web.HttpUtility.JavaScriptStringEncode(uploadid)+"\"]";

			sb.Append("\n<script>");
			// The title image is set only when pic is non-empty, meaning a thumbnail was saved or
			// the file is an swf.
			if (AddToTitleimg && pic!="")
			{
				sb.Append(titleimgid);
				sb.Append(".value=\"");
				sb.Append(pic);
				sb.Append("\";\n");
			}
			// Any ishtml value other than "true" (case-insensitive) makes the page emit bracket
			// tags instead of HTML.
			if (ishtml.ToLower()=="true")
			{
				if (AddToBody)
				{
					sb.Append(bodyid);
					sb.Append(".value+=String.fromCharCode(10)+\"<br>");
					if (FileType=="swf")
					{
						sb.Append("<OBJECT codeBase=http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=4,0,2,0 classid=clsid:D27CDB6E-AE6D-11cf-96B8-444553540000 width=500 height=400><PARAM NAME=movie VALUE='");
						sb.Append(file);
						sb.Append("'><PARAM NAME=quality VALUE=high><embed src='");
						sb.Append(file);
						sb.Append("' quality=high pluginspage='http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash' type='application/x-shockwave-flash' width=500 height=400></embed></OBJECT>"); 
						sb.Append("\"; ");
					}
					else
					{
						sb.Append("<img src=");
						sb.Append(file);
						sb.Append(">\";\n");
					}
				}
	
				if (AddToDown)
				{
					sb.Append(bodyid);
					sb.Append(".value+=String.fromCharCode(10)+\"<br><img src=pic/down.gif> <a href=");
					sb.Append(file);
					sb.Append(" target=_blank>");
					sb.Append(aboutfile.Text);
					sb.Append("</a>\";\n");
				}
			}
			else
			{
				if (AddToBody)
				{
					sb.Append(bodyid);
					sb.Append(".value+=String.fromCharCode(10)+");
					if (FileType=="swf")
					{
						sb.Append("\"[flash]");
						sb.Append(file);
						sb.Append("[/flash]\";");
					}
					else
					{
						sb.Append("\"[img]");
						sb.Append(file);
						sb.Append("[/img]\";\n");
					}
				}
				if (AddToDown)
				{
					sb.Append(bodyid);
					sb.Append(".value+=String.fromCharCode(10)+\"[down=");
					sb.Append(file);
					sb.Append("]");
					sb.Append(aboutfile.Text);
					sb.Append("[/down]\";\n");
				}
			}
			  
			
            // The hidden field keeps a comma-separated list, and a comma is added only if it is
            // non-empty. For example, "a.jpg" plus b.jpg with thumbnail bs.png becomes
            // "a.jpg,b.jpg,bs.png".
            sb.Append("if (");
			sb.Append(uploadid);
			sb.Append(".value!=\"\")\n ");
            
			sb.Append(uploadid);//添加到隐藏域
			sb.Append(".value+=\",\";\n");

			sb.Append(uploadid);
			sb.Append(".value+=\"");
			if(file!="" && pic!="")
				sb.Append(file+","+pic);			
			else if (file!="")
				sb.Append(file);
			else 
				sb.Append(pic);			
			sb.Append("\";\n");

			sb.Append("</script>");

			Response.Write (sb.ToString());
	
			return true;
		}

        //返回上传图片的小图片相对存储地址
		private string GetThumbnail(string imgloc)
		{
			// The thumbnail path drops the extension and adds "s.png", so "/up/temp_x.jpg" becomes
			// "/up/temp_xs.png".
			string  sfile=imgloc.Substring(0,imgloc.LastIndexOf("."))+"s.png";
			
			Image myImage  = Image.FromFile(Server.MapPath(imgloc));
			Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
			
			int thumbnailWidth=120;	//intended thumbnail width
			int thumbnailHeight=90;	//intended thumbnail height
			
			int oW=myImage.Width;//原始图片的宽度
			int oH=myImage.Height;//原始图片的高度
			
			// The thumbnail fits 120x90 and keeps the aspect ratio. For example, 800x400 (ratio 2
			// or more than 4/3) gives 120x60, and 300x600 gives 45x90.
			if ((double)oW/oH>=(double)4/3)
				thumbnailHeight=oH*thumbnailWidth/oW;
			else
				thumbnailWidth=oW*thumbnailHeight/oH;
			
			// Integer division can reach 0 for very thin images; for example, 1000x5 gives a
			// height of 5*120/1000=0, so "" is returned.
			if (thumbnailWidth<1 || thumbnailHeight<1 )	 //图片过小取消缩略图
				return "";

			Image img = myImage.GetThumbnailImage(thumbnailWidth, thumbnailHeight, myCallback, IntPtr.Zero); 
			myImage.Dispose();

			try
			{
				img.Save(Server.MapPath(sfile));//保存小图片
			}
			catch
			{
				// When saving fails, the method returns "", which callers treat as no thumbnail.
				sfile="";
			}
			
			return sfile;
		}

		/// <summary>
		/// GetThumbnailImage requires an abort callback, and this one never aborts.
		/// </summary>
		private bool ThumbnailCallback() 
		{return false;}

		//获得当前用户 ID
		protected Talradex.Member.Member NewMember()
		{
			
			// The cookie subkeys membername and memberpass each default to "" when absent.
			System.Web.HttpCookie myCookie = Request.Cookies["newsMember"];
			string theName, thePass;

			if (myCookie == null)
			{
				theName= "";
				thePass= "";
			}
			else
			{
				if (myCookie["membername"] == null)
					theName = "";
				else
					theName= myCookie["membername"];
            
				if (myCookie["memberpass"] == null)
					thePass = "";
				else
					thePass= myCookie["memberpass"];
			}

			Talradex.Member.Member mem;
			// If either value is empty, a default Member is returned without a query.
			if (theName == "" || thePass == "")
				mem = new Talradex.Member.Member();
			else
			{
				// Single quotes are doubled to fit the SQL literal. Only the first row is read,
				// and its password must equal the cookie value exactly.
				myCommand.CommandText = "select id, name, password, email, groupid, addnum from member where name='"+theName.Replace("'","''")+"' ";
				myReader = myCommand.ExecuteReader();
				if (myReader.Read())
					if (myReader["password"].ToString()==thePass)
						mem = new Talradex.Member.Member(ref myReader);
					else
						mem = new Talradex.Member.Member();
				else
					mem = new Talradex.Member.Member();
				// The reader is closed on every query path, since myCommand and myReader are
				// shared fields.
				myReader.Close();
			}

			return mem;
		}
	}
}

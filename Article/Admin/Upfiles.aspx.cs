/*
 * Lists the upload folder as a paged HTML table for users whose Class is 1, and deletes files from
 * it. On the first request, getFiles deletes any file named in the query string, then renders the
 * requested page of rows into myLabel. Submit_Onclick deletes temp_ files older than the entered
 * number of days, reports the count in msgLabel and rebuilds the list if anything was removed.
 */
using System;
using System.Text;
using System.IO;
using Talradex;
using Talradex.Pager;
namespace Article.Admin
{
	public class Upfiles : Article.Admin.BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.WebControls.Label msgLabel;
		public System.Web.UI.WebControls.TextBox Days;
		private void Page_Load(object sender, System.EventArgs e)
		{
			msgLabel.Text="";
			// Users of any other Class see a hidden page, and the list is built only on the first,
			// non-postback request.
			if (user.Class != 1)
				Page.Visible = false;
			else if(!IsPostBack)
				getFiles();
		}
		private void getFiles()
		{
			int pageid,pages,count;
			string[] PicNames=null;
			FileInfo file;
			Pager pager;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The delete runs before the folder is read, so the removed file no longer shows;
			// Path.GetFileName drops any directory part of the decoded value.
			if (Request.QueryString["file"]!=null)
				File.Delete(Server.MapPath(myConst.UploadPath)+"/"+Path.GetFileName(Server.UrlDecode(Request.QueryString["file"])));
			if(Request.QueryString["page"]!=null)
				pageid = int.Parse(Request.QueryString["page"]);
			else
				pageid = 1;
			sb.Append("<table width=100% align=center border=1 style='border-collapse:collapse;' cellpadding=4 cellspacing=0><tr align=center class='summary-title' height=25><td>文件名(点击查看)</td><td width=80>大小</td><td width=120>上传日期</td><td width=60>最后访问</td><td width=40>管理</td></tr>");
			if(Directory.Exists(Server.MapPath(myConst.UploadPath)))
			{
				PicNames=Directory.GetFiles(Server.MapPath(myConst.UploadPath));
				count=PicNames.Length;
				// Example: 25 files with a PageSize of 10 give 3 pages; an empty folder gives 0
				// pages, which is raised to 1, so a requested page above the count is clamped to
				// 1.
				pages=System.Convert.ToInt32(Math.Ceiling(System.Convert.ToDouble(count)/myConst.PageSize));
				if(pages<1)
					pages=1;
				if(pageid>pages)
					pageid=pages;
				for(int i=myConst.PageSize*(pageid-1);i<myConst.PageSize*pageid && i<count;i++)
				{
					file=new FileInfo(PicNames[i]);
					sb.Append("<tr class='tdbg'><td><a href=\"");
					sb.Append(myConst.UploadPath);
					sb.Append("/");
					sb.Append(Server.HtmlEncode(Uri.EscapeDataString(file.Name)));
					sb.Append("\" target=_blank>");
					sb.Append(Server.HtmlEncode(file.Name));
					sb.Append("</a></td><td align=right>");
					sb.Append(GetSize(file.Length));
					sb.Append("</td><td align=center>");
					sb.Append(file.CreationTime);
					sb.Append("</td><td align=center>");
					sb.Append(file.LastAccessTime.ToShortDateString());
					sb.Append("</td><td align=center><a href=?file=");
					sb.Append(Server.UrlEncode(file.Name));
					sb.Append(">删除</a></td></tr>");
				}
				pager=new Pager(pageid,count,myConst.PageSize,"");
				sb.Append("<tr><td colspan=5 class=tdbg>");
				sb.Append(pager.Text);
				sb.Append("</td></tr>");
			}
			sb.Append("</table>");
			myLabel.Text= sb.ToString();
		}
		private string GetSize(long size)
		{
			// Integer division truncates, so 1572864 bytes shows as 1 MB.
			if (size >= 1073741824)
				return (size/1073741824).ToString()+" GB";
			else if (size >= 1048576)
				return (size/1048576).ToString()+" MB";
			else if (size >= 1024)
				return(size/1024).ToString()+" KB";
			else
				return size.ToString()+" B";
		}
		public void Submit_Onclick(object sender, System.EventArgs e)
		{
			int count=0;
			string[] PicNames=Directory.GetFiles(Server.MapPath(myConst.UploadPath),"temp_*");
			// uint.Parse throws on negative or non-numeric text; an entry of 7 sets the cutoff
			// seven days before now, and each file's last write time is compared against it.
			System.DateTime dt=System.DateTime.Now.AddDays(-(double)uint.Parse(Days.Text));
			FileInfo file;
			foreach (String strPathName in PicNames)
			{
				file=new FileInfo(strPathName);
				if (file.LastWriteTime<dt)
				{
					File.Delete(strPathName);
					count++;
				}
			}
			msgLabel.Text = "<font color=red>删除无用上传文件 " + count + " 个</font>";
			if (count>0)
				getFiles();
		}
	}
}

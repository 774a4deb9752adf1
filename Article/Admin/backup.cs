/*
 * Backs up the site's database file and the top-level files of the upload folder to paths an
 * administrator types in. Page_Load sets myConst, which the database handler reads for the file
 * name, and hides the page unless the user's Class is 1. Both handlers resolve their target path
 * the same way, copy with overwrite, and show either success or the exception message in myLabel.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talradex.Users;
using Talradex.Consts;

namespace Article.Admin
{
    public class Backup : BasePage
    {
        public Label myLabel;
        public HtmlForm MyForm;
        public TextBox BackName;
        public TextBox BackUploadPath;
        public PlaceHolder mdbShow;
        
        public void Page_Load(Object sender, EventArgs E) 
        {
            // The database copy in Submit_OnClick depends on this being set.
            myConst = new MyConst(MapPath(""));
            Users MyUser = NewUser();
            if(MyUser.Class != 1)
                Page.Visible = false;
        }

        public void Submit_OnClick(Object sender, EventArgs E) 
        {
            myLabel.Visible = true;
            myLabel.Style["text-align"]="center";
            if (Page.IsValid) 
            {
                // reguler express
                string path = BackName.Text;
                
                // A path starting with / is used unchanged; any other, such as backup/db.mdb, is
                // resolved by MapPath relative to this page.
                Regex regex = new Regex("^/");
                Match match;
                match = regex.Match(path);	
                if (!match.Success) 
                    path = MapPath(path);

                try
                {
                    // Overwrite is true, so an existing file at the target is replaced.
                    File.Copy(MapPath(myConst.DatabaseName),path , true);
                    myLabel.Text = "<br>数据库备份成功!";
                }
                catch (Exception exception)
                {
                    // Hiding the form leaves only the failure message on the page.
                    MyForm.Visible = false;
                    myLabel.Text = "<br>备份失败<br>原因:" + exception.Message;
                }
            }
        }

        public void Submit2_OnClick(Object sender, EventArgs E) 
        {
            myLabel.Visible = true;
            myLabel.Style["text-align"]="center";
            if (Page.IsValid) 
            {
                // reguler express
                string path = BackUploadPath.Text;
                
                Regex regex = new Regex("^/");
                Match match;
                match = regex.Match(path);	
                if (!match.Success) 
                    path = MapPath(path);

                try
                {
                    // 源目录
                    string[] FilenameList = Directory.GetFiles(MapPath("") + "/upload");
                    // The target must be an existing directory, or File.Copy throws and the catch
                    // reports it; subfolders of upload are not copied.
                    foreach (string tmpFilename in FilenameList) 
                    {
                        // 判断指定文件是否存在.	
                        if(File.Exists(tmpFilename))
                            File.Copy(tmpFilename , path + "/" + Path.GetFileName(tmpFilename), true);
                    }
                    myLabel.Text = "<br>上传文件备份成功!";
                }
                catch (Exception exception)
                {
                    MyForm.Visible = false;
                    myLabel.Text = "<br>备份失败<br>原因:" + exception.Message;
                }
            }
        }
    }
}

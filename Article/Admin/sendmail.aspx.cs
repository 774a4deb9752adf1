/*
 * Serves an admin page that composes and sends an HTML email. Page_Load hides the page unless the
 * user's class is 1 or 2. On the first load only, BindForm prefills the sender, recipient and a
 * body with greeting and signature. Submit_OnClick sends the form contents through the ESmtpMail
 * component and reports the result with localized text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WbControls;
using Talradex;
using Talradex.Esmtp;


namespace Article.Admin
{
  public class SendMail : BasePage
  {
    public Label             myLabel;
    public HtmlForm          myForm;
    public TextBox           tbMailFrom;
    public TextBox           tbMailTo;
    public TextBox           tbMailCc;
    public TextBox           tbMailSubject;
    public WbControls.WBTB   MailBody;
    public PlaceHolder       phForm;

    public void Page_Load(Object sender,EventArgs E)
    {
      // Loaded on every request because Submit_OnClick reads its send_success and send_fail
      // entries.
      this.lang=this.GetLanguage("admin_sendmail.aspx");	
      if(this.user.Class!=1 && this.user.Class!=2)	
        this.Page.Visible=false;
      else
      {	  
        if(!this.Page.IsPostBack)	
          this.BindForm();
        // The click handler runs after Page_Load, so its status message replaces this cleared
        // text.
        this.myLabel.Text ="";
      }	    
    }		    	    

    protected void BindForm()
    {
      if(this.Request.QueryString["mailto"] != null)
      {
        string email=this.Request.QueryString["mailto"];
        this.tbMailTo.Text   = email; 	        
        int at = email.IndexOf('@');
	this.MailBody.Text = HttpUtility.HtmlEncode(at >= 0 ? email.Substring(0,at) : email);
      }	
      
      this.tbMailFrom.Text = this.user.Email;	
      // Appended, so with no mailto the body begins with " :".
      this.MailBody.Text += " :<br><br><br>&nbsp; &nbsp; "
                          + HttpUtility.HtmlEncode(this.user.Username) + "<br>&nbsp; &nbsp; "
	                  + HttpUtility.HtmlEncode(this.user.Email)    + "<br>&nbsp; &nbsp; "
		          + DateTime.Now.ToShortDateString();	
	
    }	    

    public void Submit_OnClick(Object sender,EventArgs e)
    {	    
      ESmtpMail myMail      = new ESmtpMail();
      myMail.From           = this.tbMailFrom.Text;	      
      myMail.AddRecipient(this.tbMailTo.Text);	      
      
      if(this.tbMailCc.Text != "")
        myMail.AddRecipient(this.tbMailCc.Text.Split(',')); 	      
      myMail.Subject        = this.tbMailSubject.Text;	
      myMail.HtmlBody       = this.MailBody.Text;
      myMail.MailDomain     = myConst.SmtpServer;	      
      // On failure the form stays visible with its contents, so the user can resend.
      if(myMail.Send())
      {	
        this.phForm.Visible = false;
        this.myLabel.Text   = this.lang["send_success"].ToString();	
      }	
      else
      {
        this.myLabel.Text   = this.lang["send_fail"].ToString() + "<br>";
        this.myLabel.Text  +=         myMail.ErrorMessage;
      }	
    }	    	    
  }
}

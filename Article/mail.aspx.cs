/*
 * Sends an email about the page the visitor came from. Page_Load stores the referring URL in a
 * hidden field, and Submit_OnClick fills localized subject and body templates with the typed
 * sender name and that URL, sends the mail over SMTP, and then shows a success or failure message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Article
{
    public class Mail : BasePage
    {
        public Label myLabel;
        public HtmlForm myForm;
        public TextBox UserName;
        public TextBox MailFrom;
        public TextBox MailTo;
        public TextBox MailCc;
        public HtmlInputHidden Url;
        public Button Submit;

        #region Page_Load
        public void Page_Load(Object sender, EventArgs E)
        {
            lang = GetLanguage("mail.aspx");
            InitConst();
            InitStyle();
            if (!Page.IsPostBack)
            {
                // Set only on the first request, so postbacks keep the original referrer. The
                // hidden field carries it to the click handler; it is empty when no referrer was
                // sent.
                Url.Value = Request.UrlReferrer != null ? Request.UrlReferrer.ToString() : "";
                Submit.Text = lang["submit_text"].ToString();
            }
        }
        #endregion

        #region Submit OnClick
        public void Submit_OnClick(object sender, System.EventArgs e)
        {
            Talradex.Esmtp.ESmtpMail myMail = new Talradex.Esmtp.ESmtpMail();
            myMail.From = MailFrom.Text;
            myMail.AddRecipient(MailTo.Text);
            if (MailCc.Text != "") myMail.AddRecipient(MailCc.Text.Split(new char[] { ',' }));
            // String.Replace substitutes every "[sender]" placeholder in the template.
            myMail.Subject = lang["mail_subject"].ToString().Replace("[sender]", UserName.Text);
            myMail.Body = lang["mail_body_text"].ToString().Replace("[sender]", UserName.Text).Replace("[url]", Url.Value);
            myMail.HtmlBody = lang["mail_body_html"].ToString().Replace("[sender]", UserName.Text).Replace("[url]", Url.Value);
            myMail.MailDomain = myConst.SmtpServer;
            // On success the form is hidden so only the confirmation label remains.
            if (myMail.Send())
            {
                myForm.Visible = false;
                myLabel.Text = lang["send_success"].ToString();
            }
            else
            {
                myLabel.Text = lang["send_fail"].ToString() + "<br>";
                myLabel.Text += myMail.ErrorMessage;
            }
        }
        #endregion
    }
}

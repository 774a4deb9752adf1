/*
 * Builds one mail from a sender, a recipient list, a subject and a plain-text and/or HTML body,
 * then delivers it through SmtpClient. The host and port are taken from MailDomain. Send never
 * throws: it returns false and leaves the reason in ErrorMessage.
 */
using System;
using System.Collections;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;

namespace Talradex.Esmtp
{
	/// <summary>
	/// ESmtpMail 的摘要说明：通过 SMTP 服务器发送邮件（纯文本、HTML，或两者都有）。
	/// </summary>
	public class ESmtpMail
	{
		/// <summary>
		/// Recipients are kept as raw strings. Each is trimmed and turned into a MailAddress only
		/// inside Send, so a malformed address makes Send return false instead of failing in
		/// AddRecipient.
		/// </summary>
		private ArrayList recipients=new ArrayList();
		private string from="";
		private string subject="";
		private string body="";
		private string htmlBody="";
		private string mailDomain="";
		private string errorMessage="";

		public ESmtpMail()
		{
		}

		/// <summary>发件人地址</summary>
		public string From
		{
			get{return from;}
			set{from=value;}
		}

		public string Subject
		{
			get{return subject;}
			set{subject=value;}
		}

		/// <summary>纯文本正文</summary>
		public string Body
		{
			get{return body;}
			set{body=value;}
		}

		/// <summary>HTML 正文</summary>
		public string HtmlBody
		{
			get{return htmlBody;}
			set{htmlBody=value;}
		}

		/// <summary>SMTP 服务器：主机，或 主机:端口</summary>
		public string MailDomain
		{
			get{return mailDomain;}
			set{mailDomain=value;}
		}

		public string ErrorMessage
		{
			get{return errorMessage;}
		}

		public void AddRecipient(string recipient)
		{
			recipients.Add(recipient);
		}

		public void AddRecipient(string[] list)
		{
			foreach(string recipient in list)
				AddRecipient(recipient);
		}

		/// <summary>发送邮件，成功返回 true，失败时 ErrorMessage 给出原因</summary>
		public bool Send()
		{
			// This is cleared on every call, so a message from an earlier failed send is not
			// reported after a later success.
			errorMessage="";
			try
			{
				string host=mailDomain.Trim();
				int port=25;
				// The port comes after the last colon. "mail.example.com:587" gives host
				// "mail.example.com" and port 587. With no colon, or a colon at index 0, the whole
				// trimmed string is the host and the port stays 25. A non-numeric port makes
				// int.Parse throw, which is caught below.
				int colon=host.LastIndexOf(':');
				if(colon>0)
				{
					port=int.Parse(host.Substring(colon+1));
					host=host.Substring(0,colon);
				}
				using(MailMessage message=new MailMessage())
				{
					message.From=new MailAddress(from.Trim());
					foreach(string recipient in recipients)
						message.To.Add(new MailAddress(recipient.Trim()));
					message.Subject=subject;
					message.SubjectEncoding=Encoding.UTF8;
					message.BodyEncoding=Encoding.UTF8;
					bool hasText=body!=null && body!="";
					bool hasHtml=htmlBody!=null && htmlBody!="";
					// With text present, the text is the main body and any HTML is attached as a
					// text/html alternate view. With only HTML, it becomes the body and is marked
					// as HTML. With neither, an empty text body is sent.
					if(hasText || !hasHtml)
					{
						message.Body=body;
						if(hasHtml)
							message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(htmlBody,Encoding.UTF8,MediaTypeNames.Text.Html));
					}
					else
					{
						message.Body=htmlBody;
						message.IsBodyHtml=true;
					}
					using(SmtpClient client=new SmtpClient(host,port))
						client.Send(message);
				}
				return true;
			}
			catch(Exception e)
			{
				// The inner exception's message is appended after a space, so both messages are
				// reported.
				errorMessage=e.Message;
				if(e.InnerException!=null)
					errorMessage+=" "+e.InnerException.Message;
				return false;
			}
		}
	}
}

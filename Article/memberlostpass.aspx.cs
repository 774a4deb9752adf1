/*
 * A three-step password recovery page for members. Step one looks up the member's question by
 * name, step two compares the MD5 hash of the typed answer with the stored answer, and step three
 * writes a hashed new password. Showing one placeholder at a time moves the user through the
 * steps. Later steps read tbName and tbAnswer again, and step three re-checks the answer in the
 * update's where clause.
 */
using System;
using System.Web;
using System.Data;

using System.Data.OleDb;
using System.Web.Security;

namespace Article
{
	/// <summary>
	/// memberlostpass 的摘要说明。
	/// </summary>
	public class MemberLostPass : BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.WebControls.TextBox tbName;
		public System.Web.UI.WebControls.TextBox tbAnswer,tbNewPass;
		public System.Web.UI.WebControls.Literal ltQuestion;
		public System.Web.UI.WebControls.PlaceHolder phStep1,phStep2,phStep3;

		public void Page_Load(object sender, System.EventArgs E)
		{
			InitPage();
			InitConst();
			InitStyle();
			// Clears any message from a previous postback so only the current step's result shows.
			myLabel.Text="";
		}

		public void btStep1_Onclick(object sender, System.EventArgs e)
		{
			if (!Page.IsValid) return;
			DataSet ds=new DataSet();
			string Name=SqlEncode(tbName.Text);
			myCommand.CommandText="select question from member where name=? ";
			myCommand.Parameters.Clear();
			myCommand.Parameters.AddWithValue("?",Name);
			myAdapter.Fill(ds,"member");
			// Any count other than exactly one row, whether zero or duplicate names, is reported
			// as member not found.
			if (ds.Tables[0].Rows.Count!=1)
				myLabel.Text="会员不存在，请检查！";
			else
			{
				ltQuestion.Text=ds.Tables[0].Rows[0]["question"].ToString();
				// An empty question, or a database null (which ToString turns into ""), ends
				// recovery: step one is hidden and no next step is shown.
				if (ltQuestion.Text=="")
				{
					myLabel.Text="您没有设置找回密码问题，无法使用本功能";
					phStep1.Visible=false;
				}
				else
				{
					phStep1.Visible=false;
					phStep2.Visible=true;
				}
			}
		}

		public void btStep2_Onclick(object sender, System.EventArgs e)
		{
			if (!Page.IsValid) return;
			string Name=SqlEncode(tbName.Text);
			// The comparison is between MD5 hex strings, so the stored answer must have been saved
			// with the same hashing.
			string Answer=FormsAuthentication.HashPasswordForStoringInConfigFile(tbAnswer.Text,"MD5");
			DataSet ds=new DataSet();
			myCommand.CommandText="select answer from member where name=? ";
			myCommand.Parameters.Clear();
			myCommand.Parameters.AddWithValue("?",Name);
			myAdapter.Fill(ds,"member");
			if (ds.Tables[0].Rows.Count!=1)
				myLabel.Text="会员不存在，请检查！";
			else if (ds.Tables[0].Rows[0]["answer"].ToString()!=Answer)
				myLabel.Text="找回密码问题不符！";
			else
			{
				phStep2.Visible=false;
				phStep3.Visible=true;
			}
		}

		public void btStep3_Onclick(object sender, System.EventArgs e)
		{
			if (!Page.IsValid) return;
			string Name=SqlEncode(tbName.Text);
			string Newpass=FormsAuthentication.HashPasswordForStoringInConfigFile(tbNewPass.Text,"MD5");
			string Answer=FormsAuthentication.HashPasswordForStoringInConfigFile(tbAnswer.Text,"MD5");

			// OleDb parameters are positional, so they must be added in the order password, name,
			// answer.
			myCommand.CommandText="update member set [password]=? where name=? and answer=? ";
			myCommand.Parameters.Clear();
			myCommand.Parameters.AddWithValue("?",Newpass);
			myCommand.Parameters.AddWithValue("?",Name);
			myCommand.Parameters.AddWithValue("?",Answer);
			ConnOpen();
			// Zero rows updated means the name and answer no longer match together; step three
			// stays visible so the user can try again.
			if (myCommand.ExecuteNonQuery()<1)
			{
				myLabel.Text="找回密码问题不符！";
				return;
			}

			myLabel.Text="密码修改成功，请回<a href='default.aspx'>首页</a>登陆。";
			phStep3.Visible=false;
		}

		protected string SqlEncode(string s)
		{
			s=s.Replace("'","''");
			s=Server.HtmlEncode(s);
			return s;
		}
	}
}

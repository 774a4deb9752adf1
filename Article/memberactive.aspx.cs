/*
 * Activates a pending member by copying their row from member_nc into member once the typed
 * activation code matches. Page_Load runs the BasePage setup calls and clears the message label on
 * every request. btPost_Onclick opens the connection, loads the pending row by name and checks the
 * code. It then runs the insert, the delete, the counter update and the group updates on the
 * shared myCommand. Every outcome, including an exception message, is reported through myLabel.
 */
using System;
using System.Data;

namespace Article
{
	/// <summary>
	/// 激活新会员，将新会员的资料从member_nc 表移到 member 表中
	/// </summary>
	public class MemberActive : BasePage
	{
		public System.Web.UI.WebControls.Label myLabel;
		public System.Web.UI.WebControls.TextBox tbName;
		public System.Web.UI.WebControls.TextBox tbActiveCode;
		public System.Web.UI.WebControls.PlaceHolder phForm;

		public void Page_Load(object sender, EventArgs E)
		{
			InitPage();
			InitConst();
			InitStyle();
			// The label is cleared on every load, so only text set later in this request's click
			// handler is shown.
			myLabel.Text="";
		}

		public void btPost_Onclick(Object sender, EventArgs e)
		{
			if ( !Page.IsValid )
				return;
			ConnOpen();
			DataSet ds=new DataSet();
			// Quotes are doubled and then the text is HTML-encoded, so the lookup matches only
			// names stored in that same encoded form.
			string	name=Server.HtmlEncode(SqlEncode(tbName.Text));
			// The command text is set before myAdapter.Fill, which reads the pending rows into the
			// table named member.
			myCommand.CommandText="select * from member_nc where name='"+name+"' ";
			myAdapter.Fill(ds,"member");
			// Zero rows and duplicate rows are both reported as an unknown user name.
			if(ds.Tables[0].Rows.Count!=1)
				myLabel.Text="<li>用户名不存在，请检查！";
			else
			{
				DataRow dr;
				dr=ds.Tables[0].Rows[0];
				// The stored code and the typed code are compared as exact strings, with no
				// trimming and no case folding.
				if(dr["activeCode"].ToString()!=tbActiveCode.Text)
					myLabel.Text="<li>激活码不符，请检查！";
				else
				{
					string	strSQL;
					// The column list must stay in the same order as the values appended below. An
					// optional field whose text is empty is written as SQL null, so an empty qq
					// adds "null,".
					strSQL="insert into member (name, [password], email, question, answer, groupid, qq, icq, msn, male, birthday, ";
					strSQL+="bloodtype, realname, country, province, city, phone, address, postcode, job, edu, school, remarks) values(";
					strSQL=strSQL+"'"+SqlEncode(dr["name"].ToString())+"',";			
					strSQL=strSQL+"'"+SqlEncode(dr["password"].ToString())+"',";			
					strSQL=strSQL+"'"+SqlEncode(dr["email"].ToString())+"',";			
					strSQL=strSQL+"'"+SqlEncode(dr["question"].ToString())+"',";			
					strSQL=strSQL+"'"+SqlEncode(dr["answer"].ToString())+"',";			
					if(dr["groupid"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["groupid"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["qq"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["qq"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["icq"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["icq"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["msn"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["msn"].ToString())+"',";			
					else
						strSQL+="null,";
					// The sex flag is written as the literal 1 or 0.
					if((bool)dr["male"])
						strSQL=strSQL+"1,";			
					else
						strSQL=strSQL+"0,";			
					if(dr["birthday"].ToString()!="")
						strSQL=strSQL+"'"+dr["birthday"]+"',";
					else
						strSQL+="null,";
					if(dr["bloodtype"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["bloodtype"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["realname"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["realname"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["country"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["country"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["province"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["province"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["city"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["city"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["phone"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["phone"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["address"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["address"].ToString())+"',";			
					else
						strSQL+="null,";
					if(dr["postcode"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["postcode"].ToString())+"',";	
					else
						strSQL+="null,";
					if(dr["job"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["job"].ToString())+"',";		
					else
						strSQL+="null,";
					if(dr["edu"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["edu"].ToString())+"',";		
					else
						strSQL+="null,";
					if(dr["school"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["school"].ToString())+"',";	
					else
						strSQL+="null,";
					// The last value closes the values list.
					if(dr["remarks"].ToString()!="")
						strSQL=strSQL+"'"+SqlEncode(dr["remarks"].ToString())+"')";
					else
						strSQL+="null)";		
					// The statements run in order. If one throws, the later ones are skipped,
					// while the earlier ones have already run.
					try
					{
						myCommand.CommandText=strSQL;
						myCommand.ExecuteNonQuery();
						myCommand.CommandText="delete from member_nc where id="+dr["id"];
						myCommand.ExecuteNonQuery();
						// Moves one from the pending count to the member count in every const row.
						myCommand.CommandText="update const set memberNum=memberNum+1, ncmemberNum=ncMemberNum-1";
						myCommand.ExecuteNonQuery();
						if(dr["groupid"].ToString()!="")
						{
							string groupIds="";
							// Only digits and commas are kept, so "3, 7a" becomes "3,7" for the IN
							// list.
							foreach(char ch in dr["groupid"].ToString())
							{
								if((ch>='0' && ch<='9') || ch==',')
									groupIds+=ch;
							}
							if(groupIds!="")
							{
								// 更新所在的每一个群组的用户数量 
								myCommand.CommandText="update groups set membernum=membernum+1 where id in("+groupIds+")";
								myCommand.ExecuteNonQuery();
							}
						}
						myLabel.Text="账号激活成功，请返回<a href='default.aspx'>首页</a>登陆";
						// The form is hidden only after all statements succeed.
						phForm.Visible=false;
					}
					catch(Exception except)
					{
						myLabel.Text="注册失败，原因："+except.Message+"<br>请将失败原因报告给管理员";
					}
				}
			}
		}

		/// <summary>
		/// Doubles each single quote, so O'Neil becomes O''Neil.
		/// </summary>
		protected string SqlEncode(string s)
		{
			// 进行单引号转码
			s=s.Replace("'","''");
			return s;
		}

	}
}

/*
 * Shows one member_nc record, chosen by the id query-string value, to users whose Class is 1.
 * Page_Load checks access and, on first load only, calls BindAll, which reads the row and fills
 * the Literals, HTML-encoding the text columns.
 */
using System;
using System.Web.UI.WebControls;
using Article;
using System.Data.SqlClient;

namespace Article.Admin
{
	public class MemberNcView : Article.Admin.BasePage
	{
		public Label myLabel;
		public Literal name,email,qq,icq,msn,male,birthday,bloodtype,realname,country,province,city,phone,address,postcode,job,edu,school;
		public void Page_Load(object sender, System.EventArgs E)
		{
			// Any other Class hides the whole page, so nothing is bound.
			if (user.Class!=1)
				Page.Visible=false;
			else
			{
				myLabel.Text="";
				if (!Page.IsPostBack)
					BindAll();
			}
		}
		
		protected void BindAll()
		{
			if (Request.QueryString["id"]==null)
			{
				myLabel.Text="非法参数！";
				return;
			}

			// A non-numeric id makes int.Parse throw, and parsing to int keeps only a number in
			// the built SQL.
			int id=int.Parse(Request.QueryString["id"]);

			myCommand.CommandText="select * from member_nc where id="+id;
			myReader=myCommand.ExecuteReader();
			// With no matching row, every field stays empty and no message is shown.
			if (!myReader.Read())
				myReader.Close();
			else
			{
				name.Text=Server.HtmlEncode(myReader["name"].ToString());
				email.Text=Server.HtmlEncode(myReader["email"].ToString());
				qq.Text=Server.HtmlEncode(myReader["qq"].ToString());
				icq.Text=Server.HtmlEncode(myReader["icq"].ToString());
				msn.Text=Server.HtmlEncode(myReader["msn"].ToString());

				// The value is cast straight to bool, so a DBNull here throws; true shows 男, false
				// 女.
				if ((bool)myReader["male"])
					male.Text="男";
				else
					male.Text="女";

				// A null birthday leaves that field blank instead of failing the DateTime cast.
				if (!Convert.IsDBNull(myReader["birthday"]))
					birthday.Text=((DateTime)myReader["birthday"]).ToShortDateString();

				bloodtype.Text=Server.HtmlEncode(myReader["bloodtype"].ToString());
				realname.Text=Server.HtmlEncode(myReader["realname"].ToString());
				country.Text=Server.HtmlEncode(myReader["country"].ToString());
				province.Text=Server.HtmlEncode(myReader["province"].ToString());
				city.Text=Server.HtmlEncode(myReader["city"].ToString());
				phone.Text=Server.HtmlEncode(myReader["phone"].ToString());
				address.Text=Server.HtmlEncode(myReader["address"].ToString());
				postcode.Text=Server.HtmlEncode(myReader["postcode"].ToString());
				job.Text=Server.HtmlEncode(myReader["job"].ToString());
				edu.Text=Server.HtmlEncode(myReader["edu"].ToString());
				school.Text=Server.HtmlEncode(myReader["school"].ToString());

				myReader.Close();
			}
		}
	}
}

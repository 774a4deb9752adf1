/*
 * An admin page that adds a new member or edits an existing one, depending on the "id"
 * query-string value. Page_Load turns away users whose Class is not 1, fills the group, job and
 * education lists, and, when editing, copies the stored row into the form through BindEdit.
 * btPost_Onclick builds one insert or update statement from the form fields, runs it, then adjusts
 * the membernum counters in the const and groups tables. Text passes through SqlEncode before
 * storage, so stored text is HTML-encoded, which is why BindEdit HTML-decodes it. The myCommand,
 * myReader and myAdapter objects come from BasePage and are reused in sequence, so each reader is
 * closed before the command runs again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
namespace Article.Admin {
public class MemberAdd : BasePage {
    public Label myLabel;
    public TextBox name,password,email,question,answer,qq,icq,msn,realname;
    public TextBox country,province,city,phone,address,postcode,school,birthYear,remarks;
    public RadioButtonList male;
    public DropDownList birthMonth,birthDay,bloodtype,job,edu;
    public CheckBoxList groupid;
    public PlaceHolder phForm;
    public RequiredFieldValidator rfvPassword,rfvAnswer;
    public Literal literalTitle;
    public Button btPost;
    /// <summary>
    /// Member being edited; 0 (no "id" in the query string) or any value below 1 means a new member
    /// is added.
    /// </summary>
    public int id;

    public void Page_Load(object sender,EventArgs E) {
    lang=GetLanguage("admin_memberadd.aspx");
    // Only class 1 users may use the page; for anyone else the page is hidden and nothing else in
    // the handler runs.
    if(user.Class!=1) {
      Page.Visible=false;return;
    }
    if((Request.QueryString["id"]==null)) id=0;
    else id=int.Parse(Request.QueryString["id"]);
    myLabel.Text="";
    // Lists are filled and the row is loaded only on the first request, so a postback does not
    // overwrite what the admin has typed.
    if(!Page.IsPostBack) {
      BindGroups();
      string[] s;
      ListItem li;
      /* 加载职业列表 */
      s=(lang["job_types"]).ToString().Split(',');
      foreach(string v in s) {
        li=new ListItem(v,v);
        job.Items.Add(li);
      }
      /* 加载学历列表 */
      s=(lang["credential_types"]).ToString().Split(',');
      foreach(string v in s) {
        li=new ListItem(v,v);
        edu.Items.Add(li);
      }
      if(id>0) BindEdit();
      else { /* 添加新会员 */
        literalTitle.Text=lang["add_text"].ToString();
        btPost.Text=lang["add_text"].ToString();
      }
    }
    }
/// <summary>
/// Reads the member row for id; if no row exists the form is hidden and a back link is shown
/// instead.
/// </summary>
public void BindEdit() {
  myCommand.CommandText="select * from member where id="+id;
  myReader=myCommand.ExecuteReader();
  if(!myReader.Read()) {
    myReader.Close();
    phForm.Visible=false;
    myLabel.Text=lang["member_not_exist"].ToString()+" <a href='javascript:history.back()'>Back</a>";
    return;
  }
  /* 显示会员已有数据 */
  literalTitle.Text=lang["modify_text"].ToString();
  btPost.Text=lang["modify_text"].ToString();
  
  // The name cannot change on edit, and the password and answer validators are turned off because
  // a blank value keeps the stored hash (see the update branch in btPost_Onclick).
  name.ReadOnly=true;
  rfvPassword.Enabled=false;
  rfvAnswer.Enabled=false;
  
  name.Text=Server.HtmlDecode(myReader["name"].ToString());
  email.Text=Server.HtmlDecode(myReader["email"].ToString());
  question.Text=Server.HtmlDecode(myReader["question"].ToString());
  qq.Text=Server.HtmlDecode(myReader["qq"].ToString());
  icq.Text=Server.HtmlDecode(myReader["icq"].ToString());
  msn.Text=Server.HtmlDecode(myReader["msn"].ToString());
  // A true bit selects item 0 and false selects item 1, so the radio list order must match.
  if((bool)myReader["male"]) male.SelectedIndex=0;
  else male.SelectedIndex=1;
  DateTime birthday;
  if(!Convert.IsDBNull(myReader["birthday"])) {
    birthday=(DateTime)myReader["birthday"];
    birthYear.Text=birthday.Year.ToString();
    // The month and day numbers are used directly as indexes, so March (3) selects item 3; this
    // only lines up when each list has one item before its first month or day.
    birthMonth.SelectedIndex=birthday.Month;
    birthDay.SelectedIndex=birthday.Day;
  }
  string s;
  int i;
  if(!Convert.IsDBNull(myReader["bloodtype"])) {
    s=myReader["bloodtype"].ToString();
    // Linear search by value; if nothing matches, the list keeps its default selection.
    for(i=0;i<bloodtype.Items.Count;i++)
      if(bloodtype.Items[i].Value==s)
      {bloodtype.SelectedIndex=i;break;}
  }
  realname.Text=Server.HtmlDecode(myReader["realname"].ToString());
  country.Text=Server.HtmlDecode(myReader["country"].ToString());
  province.Text=Server.HtmlDecode(myReader["province"].ToString());
  city.Text=Server.HtmlDecode(myReader["city"].ToString());
  phone.Text=Server.HtmlDecode(myReader["phone"].ToString());
  address.Text=Server.HtmlDecode(myReader["address"].ToString());
  postcode.Text=Server.HtmlDecode(myReader["postcode"].ToString());
  if(!Convert.IsDBNull(myReader["job"])) {
    s=myReader["job"].ToString();
    for(i=0;i<job.Items.Count;i++)
      if(job.Items[i].Value==s)
      {job.SelectedIndex=i;break;}
  }
  if(!Convert.IsDBNull(myReader["edu"])) {
    s=myReader["edu"].ToString();
    for(i=0;i<edu.Items.Count;i++)
      if(edu.Items[i].Value==s)
      {edu.SelectedIndex=i;break;}
  }
  school.Text=Server.HtmlDecode(myReader["school"].ToString());
  if(!Convert.IsDBNull(myReader["groupid"])) {
    s=myReader["groupid"].ToString();
    for(i=0;i<groupid.Items.Count;i++)
      if (Regex.IsMatch(s,"^(.+\\W)*"+groupid.Items[i].Value+"(\\W.+)*$"))
        groupid.Items[i].Selected=true;
  }
  remarks.Text=Server.HtmlDecode(myReader["remarks"].ToString());
  /* end */
  myReader.Close();
}
  public void btPost_Onclick(object sender,EventArgs E) {
    // Runs only when every validator passed; on edit the password and answer validators are
    // already disabled.
    if(Page.IsPostBack && Page.IsValid) {
      string mysql,name0;
      string userclass="";
      string userclass0="";
      name0=SqlEncode(name.Text);
      int cnt;
      // Joins the ticked group ids with commas, e.g. groups 2 and 5 give "2,5", the same format
      // BindEdit parses and the IN lists below use.
      for(int i=0;i<groupid.Items.Count;i++)
      if(groupid.Items[i].Selected)
      if(userclass=="")userclass=groupid.Items[i].Value;
      else userclass=userclass+","+groupid.Items[i].Value;

      DateTime date;

      if(id<1) {
        /* 新会员 */
        /* 首先判断此会员名是否已存在 */
        myCommand.CommandText="select count(*) from member where name='"+name0+"' ";
        cnt=(int)myCommand.ExecuteScalar();
        if(cnt>0){
          myLabel.Text=lang["member_exist"].ToString();
          return;
        }
        myCommand.CommandText="select count(*) from member_nc where name='"+name0+"' ";
        cnt=(int)myCommand.ExecuteScalar();
        if(cnt>0){
          myLabel.Text=lang["member_not_active"].ToString();
          return;
        }
        // The column list and the values appended below must stay in the same order, one value per
        // column.
        mysql ="insert into member (name, [password], email, question, answer, qq, icq, msn, male, birthday, ";
        mysql+="bloodtype, realname, country, province, city, phone, address, postcode, job, edu, school, groupid, remarks) values(";
        mysql+="'"+SqlEncode(name.Text)+"',";
        // The password and the answer are stored as MD5 hash strings, never as entered text.
        mysql+="'"+FormsAuthentication.HashPasswordForStoringInConfigFile(password.Text,"MD5")+"',";
        mysql+="'"+SqlEncode(email.Text)+"',";
        mysql+="'"+SqlEncode(question.Text)+"',";
        mysql+="'"+FormsAuthentication.HashPasswordForStoringInConfigFile(answer.Text,"MD5")+"',";
        if(qq.Text!="")mysql+="'"+SqlEncode(qq.Text)+"',";
        else mysql+="null,";
        if(icq.Text!="")mysql+="'"+SqlEncode(icq.Text)+"',";
        else mysql+="null,";
        if(msn.Text!="")mysql+="'"+SqlEncode(msn.Text)+"',";
        else mysql+="null,";
        // The radio value is written without quotes, so it must be a bare value the male column
        // accepts.
        mysql+=male.SelectedItem.Value+",";
        try {
          // A non-numeric year or an impossible date such as February 30 throws, and the catch
          // stores null instead of failing the save.
          date=new DateTime(int.Parse(birthYear.Text),int.Parse(birthMonth.SelectedItem.Value),int.Parse(birthDay.SelectedItem.Value));
          mysql+="'"+date+"',";
        } catch {
          mysql+="null,";
        }
        if(bloodtype.SelectedItem.Value!="")mysql+="'"+bloodtype.SelectedItem.Value+"',";
        else mysql+="null,";
        if(realname.Text!="")mysql+="'"+SqlEncode(realname.Text)+"',";
        else mysql+="null,";
        if(country.Text!="")mysql+="'"+SqlEncode(country.Text)+"',";
        else mysql+="null,";
        if(province.Text!="")mysql+="'"+SqlEncode(province.Text)+"',";
        else mysql+="null,";
        if(city.Text!="")mysql+="'"+SqlEncode(city.Text)+"',";
        else mysql+="null,";
        if(phone.Text!="")mysql+="'"+SqlEncode(phone.Text)+"',";
        else mysql+="null,";
        if(address.Text!="")mysql+="'"+SqlEncode(address.Text)+"',";
        else mysql+="null,";
        if(postcode.Text!="")mysql+="'"+SqlEncode(postcode.Text)+"',";
        else mysql+="null,";
        if(job.SelectedItem.Value!="")mysql+="'"+job.SelectedItem.Value+"',";
        else mysql+="null,";
        if(edu.SelectedItem.Value!="")mysql+="'"+edu.SelectedItem.Value+"',";
        else mysql+="null,";
        if(school.Text!="")mysql+="'"+SqlEncode(school.Text)+"',";
        else mysql+="null,";
        if(userclass!="")mysql+="'"+SqlEncode(userclass)+"',";
        else mysql+="null,";
        // The last value closes the parenthesis, so it carries no trailing comma.
        if(remarks.Text!="")mysql+="'"+SqlEncode(remarks.Text)+"')";
        else mysql+="null)";
      }
      else {
        /* 修改会员 */
        myCommand.CommandText="select groupid from member where id="+id;
        myReader=myCommand.ExecuteReader();
        if(!myReader.Read()) {
          myReader.Close();
          myLabel.Text=lang["member_not_exist"].ToString()+" <a href='javascript:history.back()'>Back</a>";
          phForm.Visible=false;
          return;
        }
        userclass0=myReader["groupid"].ToString();
        myReader.Close();
        /* end */
        mysql ="update member set ";
        // A blank password or answer leaves that column out of the update, keeping the stored
        // hash.
        if(password.Text!="") mysql+="password='"+FormsAuthentication.HashPasswordForStoringInConfigFile(password.Text,"MD5")+"',";
        if(email.Text=="") mysql+="email=null,";
          else mysql+="email='"+SqlEncode(email.Text)+"',";
        mysql+="question='"+SqlEncode(question.Text)+"',";
        if(answer.Text!="") mysql+="answer='"+FormsAuthentication.HashPasswordForStoringInConfigFile(answer.Text,"MD5")+"',";
        if(qq.Text!="") mysql+="qq='"+SqlEncode(qq.Text)+"',";
        else mysql+="qq=null,";
        if(icq.Text!="") mysql+="icq='"+SqlEncode(icq.Text)+"',";
        else mysql+="icq=null,";
        if(msn.Text!="") mysql+="msn='"+SqlEncode(msn.Text)+"',";
        else mysql+="msn=null,";
        mysql+="male="+male.SelectedItem.Value+",";
        try {
          date=new DateTime(int.Parse(birthYear.Text),int.Parse(birthMonth.SelectedItem.Value),int.Parse(birthDay.SelectedItem.Value));
          mysql+="birthday='"+date+"',";
        } catch {
          mysql+="birthday=null,";
        }
        if(bloodtype.SelectedItem.Value!="")mysql+="bloodtype='"+bloodtype.SelectedItem.Value+"',";
        else mysql+="bloodtype=null,";
        if(realname.Text!="")mysql+="realname='"+SqlEncode(realname.Text)+"',";
        else mysql+="realname=null,";
        if(country.Text!="")mysql+="country='"+SqlEncode(country.Text)+"',";
        else mysql+="country=null,";
        if(province.Text!="")mysql+="province='"+SqlEncode(province.Text)+"',";
        else mysql+="province=null,";
        if(city.Text!="")mysql+="city='"+SqlEncode(city.Text)+"',";
        else mysql+="city=null,";
        if(phone.Text!="")mysql+="phone='"+SqlEncode(phone.Text)+"',";
        else mysql+="phone=null,";
        if(address.Text!="")mysql+="address='"+SqlEncode(address.Text)+"',";
        else mysql+="address=null,";
        if(postcode.Text!="")mysql+="postcode='"+SqlEncode(postcode.Text)+"',";
        else mysql+="postcode=null,";
        if(job.SelectedItem.Value!="")mysql+="job='"+job.SelectedItem.Value+"',";
        else mysql+="job=null,";
        if(edu.SelectedItem.Value!="")mysql+="edu='"+edu.SelectedItem.Value+"',";
        else mysql+="edu=null,";
        if(school.Text!="")mysql+="school='"+SqlEncode(school.Text)+"',";
        else mysql+="school=null,";
        if(userclass!="")mysql+="groupid='"+SqlEncode(userclass)+"',";
        else mysql+="groupid=null,";
        // The last assignment has no trailing comma because the where clause follows it.
        if(remarks.Text!="")mysql+="remarks='"+SqlEncode(remarks.Text)+"' ";
        else mysql+="remarks=null ";
        mysql+=" where id="+id;
      }
      myCommand.CommandText=mysql;
      // The counter updates run only after the main statement succeeds; any exception from the
      // main statement or a counter update hides the form and shows the error text.
      try {
        myCommand.ExecuteNonQuery();
        // A new member adds one to the site total and one to each ticked group.
        if(id<1) { /* 加1 */
          myCommand.CommandText="update const set membernum=membernum+1";
          myCommand.ExecuteNonQuery();
          if(userclass!="") {
            myCommand.CommandText="update groups set membernum=membernum+1 where id in ("+userclass+")";
            myCommand.ExecuteNonQuery();
          }
          myLabel.Text=lang["add_success"].ToString();
        }
        else { /* 减1 */
          // On edit, old groups lose one and new groups gain one: old "1,2" and new "2,3" give
          // group 1 minus one, group 2 unchanged overall, and group 3 plus one.
          if(userclass0!="") {
            myCommand.CommandText="update groups set membernum=membernum-1 where id in ("+userclass0+")";
            myCommand.ExecuteNonQuery();
          }
          if(userclass!="") {
            myCommand.CommandText="update groups set membernum=membernum+1 where id in ("+userclass+")";
            myCommand.ExecuteNonQuery();
          }
          myLabel.Text=lang["modify_success"].ToString();
        }
      }
      catch(Exception ex) {
        phForm.Visible=false;
        myLabel.Text=lang["save_fail"].ToString()+"<br>"+ex.Message+"";
      }
    }
    }
/// <summary>
/// Loads every group's name and id into the checkbox list, name as text and id as value; it sets
/// myCommand's text and then fills through myAdapter.
/// </summary>
public void BindGroups() {
    string s="select name,id from groups ";
    myCommand.CommandText=s;
    DataSet ds=new DataSet();
    myAdapter.Fill(ds);

    groupid.DataSource=ds.Tables[0].DefaultView;
    groupid.DataTextField="name";
    groupid.DataValueField="id";
    groupid.DataBind();
  }
  /// <summary>
  /// Doubles single quotes for SQL string literals, then HTML-encodes the result, e.g. "a&lt;b"
  /// becomes "a&amp;lt;b"; the quote doubling comes first, so it sees the raw text.
  /// </summary>
  public string SqlEncode(string s) {
    s=s.Replace("'","''");
    return Server.HtmlEncode(s);
  }
}
}

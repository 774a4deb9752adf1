/*
 * Checks a back-office login against the admin table and holds the matched record. It also answers
 * permission checks against comma-separated lists. The constructor looks the row up by username
 * and compares username and password in code. It fills the fields only when both match; otherwise
 * every getter returns its default. HavePopedom relies on _class, which the constructor sets.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Talradex.Users
{
	public class Users
	{
		public static readonly string UserID = "示例新闻.Net免费版";
		public string Copyright
		{
			get {return _copyright;}
		}
		public bool IsAdmin
		{
			get {return _IsAdmin;}
		}
		public int Class
		{
			get {return _class;}
		}
		public string Username
		{
			get {return _username;}
		}
		public string Password
		{
			get {return _password;}
		}
		public int ID
		{
			get {return _id;}
		}
		public string Classids
		{
			get {return classids;}
		}
		public string Nclassids
		{
			get {return nclassids;}
		}
		public string Popedom
		{
			get {return popedom;}
		}
		public string Email
		{
			get {return email;}
		}
		//后台登录验证
		private bool _IsAdmin = false;//管理员属性
		private int _class = 0; ///0普通会员,1超级管理员,2栏目管理员
		private int _id=0;	///用户ID
		private string _username = "";///用户名
		private string _password = "";///用户密码

		private string popedom="" ;
		private string classids="";
		private string nclassids="";
		private string email="";
		private string _copyright = "示例作者(author@vendor.example)、示例网络(vendor.example)版权所有";

		//Users类初始化
		public Users(string username,string password,string _connString)
		{
			// An empty username or password leaves the object unauthenticated and opens no
			// connection.
			if (username =="" || password =="") return;
			//检验用户名密码是否正确
			string sqlstr = "select flag,id, popedom, classids, nclassids, username, password, email from admin where username=? ";
			OleDbConnection aConnection = new OleDbConnection(_connString);
			OleDbCommand aCommand=new OleDbCommand(sqlstr , aConnection);
			aCommand.Parameters.AddWithValue("?", (object)username ?? DBNull.Value);
			aConnection.Open();												//打开数据集
			OleDbDataReader aReader=aCommand.ExecuteReader();			//执行
			// Only the first returned row is checked; if there is none, the fields stay at their
			// defaults.
			if (aReader.Read())
			{
				// Columns 5 and 6 are username and password, in the select order; both must equal
				// the inputs exactly.
				if (aReader.GetString(5)==username && aReader.GetString(6)==password)
				{
					//用户名密码匹配,开始设置属性
					_IsAdmin=true;
					_username=username;
					_password=password;
					_class=aReader.GetInt32(0);
					_id=aReader.GetInt32(1);
					if (aReader.IsDBNull(2)) popedom = "";else popedom= aReader.GetString(2);
					if (aReader.IsDBNull(3)) classids = ""; else classids = aReader.GetString(3);
					if (aReader.IsDBNull(4)) nclassids = ""; else nclassids = aReader.GetString(4);
					// A null email becomes an empty string, because DBNull.ToString returns empty.
					email=aReader["email"].ToString();
				}

				
			}
			aReader.Close();							
			aConnection.Close();
		}

		/// <summary>
		/// Returns true when sub is a whole item of the list. Class 1 always passes. For "3,12,5",
		/// sub "12" matches ",12,", but sub "1" fails every test.
		/// </summary>
		public bool HavePopedom(string fullstring, string sub)
		{
			if (_class==1)
				return(true);
			else if(fullstring=="")
				return(false);

			else if(fullstring==sub)
				return(true);

			else if (fullstring.IndexOf(sub+",")==0)
				return(true);

			else if (fullstring.IndexOf(","+sub+",")>=0)
				return(true);

			else if(fullstring.LastIndexOf(","+sub)>=0 && fullstring.LastIndexOf(","+sub)==fullstring.Length-sub.Length-1)
				return(true);

			return(false);
		}
	}
}

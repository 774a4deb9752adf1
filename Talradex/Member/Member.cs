/*
 * Holds one member's account values and exposes them through read-only properties. The empty
 * constructor keeps the field defaults and leaves Loged false, while the reader constructor fills
 * the fields from the current row and sets Loged to true.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Talradex.Member
{
	/// <summary>
	/// Member 摘要说明。
	/// </summary>
	public class Member
	{
		public Member()
		{
		}

		/// <summary>
		/// The reader must already be on a row with name, password and id columns, and id must hold
		/// an int or the cast throws.
		/// </summary>
		public Member(ref OleDbDataReader myReader)
		{
			_name = myReader["name"].ToString();
			_password = myReader["password"].ToString();
			_id = (int)myReader["id"];
			
			if(!Convert.IsDBNull(myReader["email"])) _email = myReader["email"].ToString();
			// Splits on commas, so "1,3" gives ["1","3"]; a DB null keeps the empty array.
			if(!Convert.IsDBNull(myReader["groupid"])) _groupid = myReader["groupid"].ToString().Split(',');
			
			_loged = true;
		}


		public static readonly string UserID = "星河新闻.Net免费版";

		/// <summary>
		/// 版权。
		/// </summary>
		public string Copyright
		{
			get
			{
				return _copyright;
			}
		}

		/// <summary>
		/// name值。
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// password值。
		/// </summary>
		public string Password 
		{
			get
			{
				return _password;
			}
		}

		/// <summary>
		/// email值。
		/// </summary>
		public string Email 
		{
			get
			{
				return _email;
			}
		}

		/// <summary>
		/// id值。
		/// </summary>
		public int ID 
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// 组id。
		/// </summary>
		public string[] Groupid 
		{
			get
			{
				return _groupid;
			}
		}

		/// <summary>
		/// 是否登录。
		/// </summary>
		public bool Loged 
		{
			get
			{
				return _loged;
			}
		}
				
		private int _id = 0;
		private string[] _groupid = new string[0];
		private string _name = "";
		private string _password = "";
		private string _email = "";
		private bool _loged = false;
		private string _copyright = "示例作者(author@mail.example)版权所有";
	}
}

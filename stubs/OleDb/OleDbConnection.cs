// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0): Mono does not implement
// System.Data.OleDb and there is no Jet engine here. These classes take the place of the OleDb
// classes the site calls and hand the work on to SQLite through Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : DbConnection
	{
		private string connectionString = "";
		private SqliteConnection inner;

		public OleDbConnection() { }

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		internal SqliteConnection Inner
		{
			get { return inner; }
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value ?? ""; }
		}

		/// <summary>The file named by the Jet connection string's Data Source, with Windows separators made plain.</summary>
		public override string DataSource
		{
			get
			{
				Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
				string path = m.Success ? m.Groups[1].Value.Trim().Trim('"') : "";
				path = path.Replace('\\', '/');
				while (path.Contains("//")) path = path.Replace("//", "/");
				return path;
			}
		}

		public override string Database
		{
			get { return DataSource; }
		}

		public override string ServerVersion
		{
			get { return "04.00.0000"; }
		}

		public override ConnectionState State
		{
			get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; }
		}

		public override void Open()
		{
			if (inner != null)
				throw new InvalidOperationException("The connection is already open.");
			string path = DataSource;
			if (!IO.File.Exists(path))
				throw new InvalidOperationException("Could not find file '" + path + "'.");
			SqliteConnection c = new SqliteConnection("Data Source=" + path + ";Version=3;");
			c.Open();
			inner = c;
		}

		public override void Close()
		{
			if (inner != null)
			{
				inner.Close();
				inner.Dispose();
				inner = null;
			}
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw new NotSupportedException();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OleDbCommand(null, this);
		}

		public new OleDbCommand CreateCommand()
		{
			return new OleDbCommand(null, this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}
	}
}

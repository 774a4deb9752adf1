// Stand-in for the Jet OLE DB provider: a command translates the Jet SQL it is given (JetSql)
// and runs it on the connection's SQLite database, binding its parameters by position as Jet does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : DbCommand
	{
		private string commandText = "";
		private OleDbConnection connection;
		private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

		public OleDbCommand() { }

		public OleDbCommand(string cmdText)
		{
			CommandText = cmdText;
		}

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			this.connection = connection;
		}

		public override string CommandText
		{
			get { return commandText; }
			set { commandText = value ?? ""; }
		}

		/// <summary>
		/// CommandTimeout starts at 0, not 30 as in the OleDb class, and is never applied;
		/// CommandType starts at 0 rather than Text and is never read, so every command runs as SQL
		/// text; UpdatedRowSource starts at None rather than Both.
		/// </summary>
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new OleDbConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (OleDbConnection)value; }
		}

		public new OleDbParameterCollection Parameters
		{
			get { return parameters; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return parameters; }
		}

		/// <summary>
		/// The transaction is stored but never given to the SQLite command.
		/// </summary>
		protected override DbTransaction DbTransaction { get; set; }

		/// <summary>
		/// Cancel and Prepare do nothing here, whereas the OleDb class cancels or prepares the
		/// command at the data source.
		/// </summary>
		public override void Cancel() { }

		public override void Prepare() { }

		protected override DbParameter CreateDbParameter()
		{
			return new OleDbParameter();
		}

		public new OleDbParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		/// <summary>The SQLite command for this Jet command: SQL translated, parameters bound in order.</summary>
		private SqliteCommand Build()
		{
			if (connection == null || connection.Inner == null)
				throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");
			int placeholders;
			string ddl = JetDdl.Translate(commandText, connection.Inner);
			string sql = JetSql.Translate(ddl ?? commandText, out placeholders);
			SqliteCommand cmd = connection.Inner.CreateCommand();
			cmd.CommandText = sql;
			if (placeholders > parameters.Count)
				throw new InvalidOperationException("No value given for one or more required parameters.");
			for (int i = 0; i < placeholders; i++)
				cmd.Parameters.Add(new SqliteParameter("@p" + i, JetSql.ToSqlite(parameters[i].Value)));
			return cmd;
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand cmd = Build())
				return cmd.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			using (OleDbDataReader reader = ExecuteReader())
			{
				if (reader.Read() && reader.FieldCount > 0)
					return reader.GetValue(0);
				return null;
			}
		}

		public new OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			SqliteCommand cmd = Build();
			return new OleDbDataReader(cmd.ExecuteReader(behavior), cmd);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}
	}

	public sealed class OleDbParameter : DbParameter
	{
		private string name = "";
		private string sourceColumn = "";

		public OleDbParameter() { }

		public OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
		}

		public override DbType DbType { get; set; }
		/// <summary>
		/// Direction, DbType, Size and the other settings are stored but never read, since only
		/// Value is bound; Direction starts at 0 here, not at Input as in the OleDb class.
		/// </summary>
		public override ParameterDirection Direction { get; set; }
		public override bool IsNullable { get; set; }
		public override int Size { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get; set; }

		public override string ParameterName
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		public override string SourceColumn
		{
			get { return sourceColumn; }
			set { sourceColumn = value ?? ""; }
		}

		public override void ResetDbType()
		{
			// This sets String, whereas the OleDb class drops the set type so that it is inferred
			// from Value again.
			DbType = DbType.String;
		}
	}

	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private readonly List<OleDbParameter> items = new List<OleDbParameter>();

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			OleDbParameter p = new OleDbParameter(parameterName, value);
			items.Add(p);
			return p;
		}

		public OleDbParameter Add(OleDbParameter value)
		{
			items.Add(value);
			return value;
		}

		public new OleDbParameter this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public override int Add(object value)
		{
			items.Add((OleDbParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object v in values) Add(v);
		}

		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains((OleDbParameter)value); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override int Count { get { return items.Count; } }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf((OleDbParameter)value); }

		public override int IndexOf(string parameterName)
		{
			for (int i = 0; i < items.Count; i++)
				if (string.Equals(items[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}

		public override void Insert(int index, object value) { items.Insert(index, (OleDbParameter)value); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override void Remove(object value) { items.Remove((OleDbParameter)value); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
		public override object SyncRoot { get { return items; } }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (OleDbParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (OleDbParameter)value; }
	}
}

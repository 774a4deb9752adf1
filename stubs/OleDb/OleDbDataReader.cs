// Stand-in for the Jet OLE DB provider: a reader over SQLite rows that gives back Jet's types
// (Int32 numbers, Boolean yes/no columns, DateTime dates).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : DbDataReader
	{
		private readonly SqliteDataReader inner;
		private readonly SqliteCommand command;

		internal OleDbDataReader(SqliteDataReader inner, SqliteCommand command)
		{
			this.inner = inner;
			this.command = command;
		}

		public override int Depth { get { return 0; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		public override bool Read() { return inner.Read(); }
		public override bool NextResult() { return inner.NextResult(); }

		public override void Close()
		{
			inner.Close();
			command.Dispose();
		}

		public override string GetName(int ordinal) { return inner.GetName(ordinal); }
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }

		private bool IsYesNo(int ordinal)
		{
			string t = inner.GetDataTypeName(ordinal) ?? "";
			return t.Equals("bit", StringComparison.OrdinalIgnoreCase) || t.Equals("yesno", StringComparison.OrdinalIgnoreCase);
		}

		private bool IsDate(int ordinal)
		{
			string t = (inner.GetDataTypeName(ordinal) ?? "").ToLowerInvariant();
			return t == "datetime" || t == "date";
		}

		public override Type GetFieldType(int ordinal)
		{
			if (IsYesNo(ordinal)) return typeof(bool);
			if (IsDate(ordinal)) return typeof(DateTime);
			return JetSql.JetType(inner.GetFieldType(ordinal));
		}

		public override object GetValue(int ordinal)
		{
			if (inner.IsDBNull(ordinal)) return DBNull.Value;
			if (IsYesNo(ordinal)) return Convert.ToInt64(inner.GetValue(ordinal)) != 0;
			if (IsDate(ordinal))
			{
				try { return inner.GetDateTime(ordinal); }
				catch (FormatException) { return JetSql.ParseDate(inner.GetString(ordinal)); }
			}
			return JetSql.FromSqlite(inner.GetValue(ordinal));
		}

		public override int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++) values[i] = GetValue(i);
			return n;
		}

		public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
		/// <summary>
		/// These getters convert through Convert, so a number stored as text or a double read by
		/// GetInt32 is converted, whereas the OleDb reader throws InvalidCastException when the
		/// value is not already of the requested type.
		/// </summary>
		public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
		public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
		public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
		public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
		public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
		public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
		public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
		public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
		public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
		public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
		public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }

		public override string GetString(int ordinal)
		{
			object v = GetValue(ordinal);
			if (v is string) return (string)v;
			throw new InvalidCastException("Specified cast is not valid.");
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		/// <summary>SQLite's schema with Jet's types, and table names without catalog or schema.</summary>
		public override DataTable GetSchemaTable()
		{
			DataTable schema = inner.GetSchemaTable();
			foreach (DataRow row in schema.Rows)
			{
				int ordinal = Convert.ToInt32(row["ColumnOrdinal"]);
				row["DataType"] = GetFieldType(ordinal);
				if (schema.Columns.Contains("BaseCatalogName")) row["BaseCatalogName"] = DBNull.Value;
				if (schema.Columns.Contains("BaseSchemaName")) row["BaseSchemaName"] = DBNull.Value;
				if (schema.Columns.Contains("BaseServerName")) row["BaseServerName"] = DBNull.Value;
			}
			return schema;
		}
	}
}

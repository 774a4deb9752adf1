// Stand-in for the Jet OLE DB provider: the Jet DDL the database tools send, in SQLite's terms.
// Jet keeps index names per table and SQLite per database, so an index X on T is named T_X here.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal static class JetDdl
	{
		private const RegexOptions I = RegexOptions.IgnoreCase;
		private const string Now = "(datetime('now','localtime'))";

		/// <summary>SQLite statements for a Jet DDL statement, or null when <paramref name="sql"/> is no DDL.</summary>
		public static string Translate(string sql, SqliteConnection c)
		{
			string s = sql.Trim().TrimEnd(';');
			Match m;
			// Table and index names are matched only as one word, with or without brackets, so a
			// bracketed name with spaces, which Jet accepts, matches none of these patterns and
			// the statement reaches SQLite untranslated.
			if ((m = Regex.Match(s, @"^create\s+table\s+(\[?\w+\]?)\s*\(([\s\S]*)\)$", I)).Success)
			{
				string table = Name(m.Groups[1].Value);
				List<string> defs = new List<string>();
				foreach (string d in Split(m.Groups[2].Value)) defs.Add(Column(d, true));
				return "create table [" + table + "] (" + string.Join(", ", defs.ToArray()) + ");" + YesNoTriggers(c, table, defs);
			}
			if ((m = Regex.Match(s, @"^create\s+(unique\s+)?index\s+(\w+)\s+on\s+(\[?\w+\]?)\s*(\([\s\S]*\))$", I)).Success)
			{
				string table = Name(m.Groups[3].Value);
				return "create " + m.Groups[1].Value + "index [" + table + "_" + m.Groups[2].Value + "] on [" + table + "] " + m.Groups[4].Value;
			}
			if ((m = Regex.Match(s, @"^drop\s+index\s+(\w+)\s+on\s+(\[?\w+\]?)$", I)).Success)
			{
				string table = Name(m.Groups[2].Value), index = m.Groups[1].Value;
				object found = Scalar(c, "select name from sqlite_master where type='index' and tbl_name='" + table
					+ "' collate nocase and name in ('" + table + "_" + index + "','" + index + "') collate nocase");
				return "drop index [" + (found == null ? table + "_" + index : found.ToString()) + "]";
			}
			if ((m = Regex.Match(s, @"^alter\s+table\s+(\[?\w+\]?)\s+add\s+(column\s+)?([\s\S]+)$", I)).Success)
			{
				string table = Name(m.Groups[1].Value);
				StringBuilder sb = new StringBuilder();
				List<string> defs = new List<string>();
				foreach (string d in Split(m.Groups[3].Value))
				{
					// SQLite adds no column with a default that is not constant: existing rows keep NULL, as on Jet.
					string def = Column(Regex.Replace(d, @"\s+default\s+now\s*\(\s*\)", "", I), false);
					defs.Add(def);
					sb.Append("alter table [").Append(table).Append("] add column ").Append(def).Append(";");
				}
				foreach (string col in Columns(c, table, "bit")) defs.Add(col + " bit");
				return sb.ToString() + YesNoTriggers(c, table, defs);
			}
			if ((m = Regex.Match(s, @"^alter\s+table\s+(\[?\w+\]?)\s+drop\s+(column\s+)?([\s\S]+)$", I)).Success)
			{
				string table = Name(m.Groups[1].Value);
				StringBuilder sb = new StringBuilder();
				sb.Append("drop trigger if exists [").Append(table).Append("_yesno_insert];drop trigger if exists [").Append(table).Append("_yesno_update];");
				List<string> dropped = new List<string>();
				foreach (string d in Split(m.Groups[3].Value))
				{
					dropped.Add(Name(d.Trim()).ToLowerInvariant());
					sb.Append("alter table [").Append(table).Append("] drop column [").Append(Name(d.Trim())).Append("];");
				}
				List<string> defs = new List<string>();
				foreach (string col in Columns(c, table, "bit"))
					if (!dropped.Contains(col.Trim('[', ']').ToLowerInvariant())) defs.Add(col + " bit");
				return sb.ToString() + YesNoTriggers(c, table, defs);
			}
			if ((m = Regex.Match(s, @"^alter\s+table\s+(\[?\w+\]?)\s+alter\s+column\s+(\[?\w+\]?)\s+([\s\S]+)$", I)).Success)
				return AlterColumn(c, Name(m.Groups[1].Value), Name(m.Groups[2].Value), m.Groups[3].Value);
			return null;
		}

		private static string Name(string n)
		{
			return n.Trim().Trim('[', ']');
		}

		/// <summary>A Jet column definition as SQLite takes it: auto-number keys, now() defaults, text without case.</summary>
		private static string Column(string def, bool inCreate)
		{
			string d = def.Trim();
			// Only this exact shape of auto-number key becomes an SQLite autoincrement key; Jet's
			// COUNTER or AUTOINCREMENT column types, or an identity written any other way, pass
			// through unchanged.
			d = Regex.Replace(d, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)\s+not\s+null\s+constraint\s+\w+\s+primary\s+key", "integer primary key autoincrement", I);
			d = Regex.Replace(d, @"\bdefault\s+now\s*\(\s*\)", "default " + Now, I);
			d = Regex.Replace(d, @"^(\[?\w+\]?\s+(n?varchar\s*\(\s*\d+\s*\)|text|memo))", "$1 collate nocase", I);
			return d;
		}

		/// <summary>Definitions separated by commas outside parentheses.</summary>
		private static List<string> Split(string s)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '(') depth++;
				else if (s[i] == ')') depth--;
				else if (s[i] == ',' && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
			}
			parts.Add(s.Substring(start));
			parts.RemoveAll(p => p.Trim() == "");
			return parts;
		}

		private static object Scalar(SqliteConnection c, string sql)
		{
			using (SqliteCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = sql;
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>The table's columns of a declared type.</summary>
		private static List<string> Columns(SqliteConnection c, string table, string type)
		{
			List<string> cols = new List<string>();
			using (SqliteCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = "pragma table_info([" + table + "])";
				using (SqliteDataReader r = cmd.ExecuteReader())
					while (r.Read())
						if (string.Equals(r["type"].ToString(), type, StringComparison.OrdinalIgnoreCase)) cols.Add("[" + r["name"] + "]");
			}
			return cols;
		}

		/// <summary>Triggers that store any true value of the table's yes/no columns as -1, as Jet does.</summary>
		private static string YesNoTriggers(SqliteConnection c, string table, List<string> defs)
		{
			List<string> bits = new List<string>();
			foreach (string d in defs)
			{
				Match m = Regex.Match(d.Trim(), @"^(\[?\w+\]?)\s+bit\b", I);
				if (m.Success && !bits.Contains(m.Groups[1].Value)) bits.Add(m.Groups[1].Value);
			}
			if (bits.Count == 0) return "";
			List<string> sets = new List<string>();
			foreach (string b in bits)
				sets.Add(b + "=(case when " + b + " is null or " + b + "=0 or lower(" + b + ") in ('false','') then 0 else -1 end)");
			string set = "update [" + table + "] set " + string.Join(", ", sets.ToArray()) + " where rowid=new.rowid; end;";
			return "drop trigger if exists [" + table + "_yesno_insert];drop trigger if exists [" + table + "_yesno_update];"
				+ "create trigger [" + table + "_yesno_insert] after insert on [" + table + "] begin " + set
				+ "create trigger [" + table + "_yesno_update] after update of " + string.Join(", ", bits.ToArray()) + " on [" + table + "] begin " + set;
		}

		/// <summary>Jet changes a column's type in place; SQLite keeps the values and takes the new declaration into its schema.</summary>
		private static string AlterColumn(SqliteConnection c, string table, string column, string def)
		{
			string create = (string)Scalar(c, "select sql from sqlite_master where type='table' and name='" + table + "' collate nocase");
			int open = create.IndexOf('('), close = create.LastIndexOf(')');
			List<string> defs = Split(create.Substring(open + 1, close - open - 1));
			for (int i = 0; i < defs.Count; i++)
				if (string.Equals(Name(Regex.Match(defs[i].Trim(), @"^(\[[^\]]+\]|""[^""]+""|\w+)").Value).Trim('"'), column, StringComparison.OrdinalIgnoreCase))
					defs[i] = Column("[" + column + "] " + def, false);
			string changed = create.Substring(0, open + 1) + string.Join(", ", defs.ToArray()) + create.Substring(close);
			long version = Convert.ToInt64(Scalar(c, "pragma schema_version"));
			return "pragma writable_schema=on;update sqlite_master set sql='" + changed.Replace("'", "''") + "' where type='table' and name='"
				+ table + "' collate nocase;pragma writable_schema=off;pragma schema_version=" + (version + 1) + ";";
		}
	}
}

// Stand-in for the Jet OLE DB provider: turns the Jet SQL the site sends into SQLite's, and
// values into and out of SQLite with Jet's meanings (Int32 numbers, dates, yes/no).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
	internal static class JetSql
	{
		private static readonly Regex CultureDate = new Regex(
			@"^\d{1,4}/\d{1,2}/\d{1,4}( \d{1,2}:\d{1,2}(:\d{1,2})?( ?[AaPp][Mm])?)?$");

		/// <summary>Jet SQL in, SQLite SQL out; <paramref name="placeholders"/> counts the positional parameters.</summary>
		public static string Translate(string sql, out int placeholders)
		{
			string s = sql.Trim().TrimEnd(';');
			s = RewriteAll(s);
			s = RewriteTop(s);
			StringBuilder sb = new StringBuilder();
			int n = 0;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\'')
				{
					int end = EndOfLiteral(s, i);
					string literal = s.Substring(i, end - i + 1);
					string text = literal.Substring(1, literal.Length - 2);
					// Every quoted literal shaped like a date becomes ISO text, even where it is
					// meant as plain text for a text column, whereas Jet stores such a literal as
					// written.
					if (CultureDate.IsMatch(text))
						literal = "'" + IsoDate(ParseDate(text)) + "'";
					sb.Append(literal);
					i = end;
				}
				else if (c == '[')
				{
					int end = s.IndexOf(']', i);
					if (end < 0) end = s.Length - 1;
					sb.Append(s, i, end - i + 1);
					i = end;
				}
				else if (c == '?')
				{
					sb.Append("@p").Append(n++);
				}
				else if (c == '@' && i + 1 < s.Length && s[i + 1] == '@')
				{
					Match m = Regex.Match(s.Substring(i), @"^@@identity\b", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						sb.Append("last_insert_rowid()");
						i += m.Length - 1;
					}
					else sb.Append(c);
				}
				else if (c == '@' && i + 1 < s.Length && (char.IsLetter(s[i + 1]) || s[i + 1] == '_'))
				{
					int j = i + 1;
					while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_')) j++;
					sb.Append("@p").Append(n++);
					i = j - 1;
				}
				else if (char.IsLetter(c) && (i == 0 || !IsWordChar(s[i - 1])))
				{
					int j = i;
					while (j < s.Length && IsWordChar(s[j])) j++;
					string word = s.Substring(i, j - i);
					string lower = word.ToLowerInvariant();
					int k = j;
					while (k < s.Length && s[k] == ' ') k++;
					bool call = k < s.Length && s[k] == '(';
					if (call && lower == "now" && Regex.IsMatch(s.Substring(k), @"^\(\s*\)"))
					{
						sb.Append("datetime('now','localtime')");
						i = s.IndexOf(')', k);
					}
					else if (call && lower == "date" && Regex.IsMatch(s.Substring(k), @"^\(\s*\)"))
					{
						sb.Append("date('now','localtime')");
						i = s.IndexOf(')', k);
					}
					else if (call && lower == "left")
					{
						sb.Append("substr(");
						int close = Matching(s, k);
						string[] args = SplitArgs(s.Substring(k + 1, close - k - 1));
						sb.Append(args[0]).Append(",1,").Append(args.Length > 1 ? args[1] : "0").Append(')');
						i = close;
					}
					else if (call && lower == "isnull")
					{
						sb.Append("(");
						int close = Matching(s, k);
						sb.Append(s.Substring(k + 1, close - k - 1)).Append(" is null)");
						i = close;
					}
					else
					{
						sb.Append(word);
						i = j - 1;
					}
				}
				else sb.Append(c);
			}
			placeholders = n;
			return sb.ToString();
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		private static int EndOfLiteral(string s, int start)
		{
			int i = start + 1;
			while (i < s.Length)
			{
				if (s[i] == '\'')
				{
					if (i + 1 < s.Length && s[i + 1] == '\'') { i += 2; continue; }
					return i;
				}
				i++;
			}
			return s.Length - 1;
		}

		/// <summary>Index of the parenthesis closing the one at <paramref name="open"/>, outside literals.</summary>
		private static int Matching(string s, int open)
		{
			int depth = 0;
			for (int i = open; i < s.Length; i++)
			{
				if (s[i] == '\'') { i = EndOfLiteral(s, i); continue; }
				if (s[i] == '(') depth++;
				else if (s[i] == ')' && --depth == 0) return i;
			}
			return s.Length;
		}

		private static string[] SplitArgs(string s)
		{
			List<string> args = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\'') { i = EndOfLiteral(s, i); continue; }
				if (s[i] == '(') depth++;
				else if (s[i] == ')') depth--;
				else if (s[i] == ',' && depth == 0) { args.Add(s.Substring(start, i - start)); start = i + 1; }
			}
			args.Add(s.Substring(start));
			return args.ToArray();
		}

		/// <summary>Where a SELECT that starts at <paramref name="start"/> ends: its closing parenthesis, or the end.</summary>
		private static int EndOfSelect(string s, int start)
		{
			int depth = 0;
			for (int i = start; i < s.Length; i++)
			{
				if (s[i] == '\'') { i = EndOfLiteral(s, i); continue; }
				if (s[i] == '(') depth++;
				else if (s[i] == ')') { if (depth == 0) return i; depth--; }
			}
			return s.Length;
		}

		/// <summary>select [distinct] top N ... becomes select [distinct] ... limit N.</summary>
		private static string RewriteTop(string s)
		{
			// LIMIT gives exactly N rows, whereas Jet's TOP N also returns rows that tie with the
			// last one on the ORDER BY.
			Regex top = new Regex(@"\bselect(\s+distinct)?\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
			Match m;
			while ((m = top.Match(s)).Success)
			{
				int end = EndOfSelect(s, m.Index + m.Length);
				string head = "select" + m.Groups[1].Value + " ";
				s = s.Substring(0, m.Index) + head + s.Substring(m.Index + m.Length, end - m.Index - m.Length)
					+ " limit " + m.Groups[2].Value + s.Substring(end);
			}
			return s;
		}

		/// <summary>x &lt; all(select c ...) becomes x &lt; (select min(c) ...), true on no rows as with all.</summary>
		private static string RewriteAll(string s)
		{
			// Only <, <=, > and >= before all are rewritten; = all, <> all and any or some
			// subqueries, which Jet accepts, reach SQLite unchanged.
			Regex all = new Regex(@"(<=?|>=?)\s*all\s*\(\s*select\s+(top\s+\d+\s+)?([\w\.\[\]]+)", RegexOptions.IgnoreCase);
			Match m;
			while ((m = all.Match(s)).Success)
			{
				int open = s.IndexOf('(', m.Index);
				int close = Matching(s, open);
				string inner = s.Substring(open + 1, close - open - 1);
				string column = m.Groups[3].Value;
				string dot = column.Contains(".") ? column.Substring(column.LastIndexOf('.') + 1) : column;
				bool less = m.Groups[1].Value.StartsWith("<");
				string agg = less ? "min" : "max";
				string none = less ? "9223372036854775807" : "-9223372036854775808";
				s = s.Substring(0, m.Index) + m.Groups[1].Value + " (select ifnull(" + agg + "(" + dot + ")," + none + ") from (" + inner + "))" + s.Substring(close + 1);
			}
			return s;
		}

		/// <summary>A value bound for SQLite: dates as ISO text, yes/no as Jet's -1/0.</summary>
		public static object ToSqlite(object value)
		{
			if (value == null) return DBNull.Value;
			if (value is DateTime) return IsoDate((DateTime)value);
			if (value is bool) return (bool)value ? -1 : 0;
			string text = value as string;
			// A string parameter shaped like a date is stored as ISO date text whatever column it
			// is bound to, unlike the OleDb provider, which passes string values on as given.
			if (text != null && CultureDate.IsMatch(text.Trim())) return IsoDate(ParseDate(text.Trim()));
			return value;
		}

		/// <summary>A value read from SQLite, as Jet gives it.</summary>
		public static object FromSqlite(object value)
		{
			if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue) return (int)(long)value;
			return value;
		}

		public static Type JetType(Type t)
		{
			return t == typeof(long) ? typeof(int) : t;
		}

		public static string IsoDate(DateTime d)
		{
			return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>A date written as text by the site's culture, by the invariant culture, or by zh-CN.</summary>
		public static DateTime ParseDate(string text)
		{
			DateTime d;
			if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
			if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
			return DateTime.Parse(text, new CultureInfo("zh-CN"));
		}
	}
}

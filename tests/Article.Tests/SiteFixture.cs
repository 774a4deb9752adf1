/*
 * Starts a private copy of the site for the tests and gives them the means to drive it and look
 * inside it. The constructor walks up from the test binaries to the folder holding Article.csproj,
 * copies web/ into a fresh temp folder, builds dvnews.db from schema.sql plus Seed.sql with
 * sqlite3, points config.cs at the SmtpSink and the chosen database, fills in the nginx.conf
 * template, starts the FastCGI Mono server and nginx, then polls a first page until it answers
 * 200. Browser wraps an HttpClient with a cookie container and rebuilds ASP.NET post-backs from a
 * page's HTML. SetConfig, Execute, Scalar and Insert work on the copied config.cs and database
 * directly, and Dispose stops the servers and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

namespace Article.Tests
{
	/// <summary>
	/// The site as start.sh runs it: a copy of web/ with a fresh database made from schema.sql,
	/// the FastCGI Mono server and nginx on free ports of 127.0.0.1.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		/// <summary>
		/// The copied web folder; config.cs and dvnews.db are read and written here, never in the
		/// repository.
		/// </summary>
		public readonly string Root;
		/// <summary>
		/// Stays null until the ports are chosen in the constructor; SetConfig tests it to know
		/// whether a running site must be told to reread its config.
		/// </summary>
		public readonly string BaseUrl;
		public readonly SmtpSink Mail = new SmtpSink();
		/// <summary>
		/// Holds the web copy, nginx.conf and whatever nginx writes under its prefix; Dispose
		/// deletes it whole.
		/// </summary>
		private readonly string temp;
		/// <summary>
		/// Every process Start launched, so Dispose can kill them all.
		/// </summary>
		private readonly List<Process> processes = new List<Process>();
		/// <summary>
		/// Kept apart so Dispose can wait for nginx's own stop to finish.
		/// </summary>
		private readonly Process nginx;

		/// <summary>
		/// The default site: dvnews.db, ready once default.aspx answers.
		/// </summary>
		public SiteFixture() : this("dvnews.db", "default.aspx") { }

		/// <summary>A site whose config.cs names <paramref name="dbname"/>; <paramref name="firstPage"/> is requested until it answers.</summary>
		protected SiteFixture(string dbname, string firstPage)
		{
			// TrimEnd matters because BaseDirectory ends with a slash, and GetDirectoryName of a
			// path ending in one only strips that slash, so the walk would not climb.
			string repo = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(repo, "Article.csproj")))
				repo = Path.GetDirectoryName(repo.TrimEnd('/'));
			temp = Path.Combine(Path.GetTempPath(), "dvnews-test-" + Guid.NewGuid().ToString("N"));
			Root = Path.Combine(temp, "web");
			CopyFolder(Path.Combine(repo, "web"), Root);
			// The copied database is removed so sqlite3 builds a new one from the SQL and every
			// fixture starts from the seed rows alone.
			File.Delete(Path.Combine(Root, "dvnews.db"));
			Directory.CreateDirectory(Path.Combine(Root, "upload"));
			// sqlite3 reads the schema and then the seed from its standard input in one run; a
			// nonzero exit throws from Run.
			Run("sqlite3", Path.Combine(Root, "dvnews.db"), File.ReadAllText(Path.Combine(Root, "schema.sql"))
				+ File.ReadAllText(Path.Combine(repo, "tests", "Article.Tests", "Seed.sql")));

			// BaseUrl is still null here, so these SetConfig calls only edit the file; the site
			// reads it when it first starts.
			SetConfig("smtpServer", "127.0.0.1:" + Mail.Port);
			SetConfig("dbname", dbname);
			// nginx listens on port for the tests and forwards to the Mono server on the fastcgi
			// port; both are filled into the config below.
			int port = FreePort(), fastcgi = FreePort();
			string conf = File.ReadAllText(Path.Combine(repo, "host", "nginx.conf"))
				.Replace("@ROOT@", Root).Replace("@TEMP@", temp)
				.Replace("@PORT@", port.ToString()).Replace("@FASTCGI@", fastcgi.ToString());
			File.WriteAllText(Path.Combine(temp, "nginx.conf"), conf);
			Start("fastcgi-mono-server4", "/applications=/:" + Root + " /socket=tcp:127.0.0.1:" + fastcgi);
			// daemon off keeps nginx in the foreground, so the started process is the nginx master
			// itself and Dispose can wait for it.
			nginx = Start("nginx", "-c " + temp + "/nginx.conf -p " + temp + " -g \"daemon off;\"");
			BaseUrl = "http://127.0.0.1:" + port + "/";

			// The first request compiles the site; wait for it.
			DateTime until = DateTime.Now.AddMinutes(3);
			// The first request can be slow or refused while the servers start; a failed request
			// is retried every half second, and once three minutes have passed its exception is
			// rethrown.
			while (true)
			{
				try
				{
					using (HttpClient c = new HttpClient())
					{
						// Each try allows 120 seconds, long enough for the first request's
						// compile.
						c.Timeout = TimeSpan.FromSeconds(120);
						if (c.GetAsync(BaseUrl + firstPage).Result.StatusCode == HttpStatusCode.OK) break;
					}
				}
				catch (Exception) { if (DateTime.Now > until) throw; }
				Thread.Sleep(500);
			}
		}

		/// <summary>A browser with the cookie admin_login.aspx writes for an administrator.</summary>
		public Browser Admin(string name = "admin", string password = "admin")
		{
			Browser b = NewBrowser();
			b.LogInAdmin(name, password);
			return b;
		}

		/// <summary>Adds an administrator with its class, rights and classes, its password stored as the site stores it.</summary>
		public Browser AddAdmin(string name, string password, int flag, string popedom, string classids = null)
		{
			// The password goes in as Browser.Md5 gives it; a null rights list or class list is
			// written as SQL null, and the browser returned is already logged in as the new
			// administrator.
			Execute("insert into admin (username, password, flag, popedom, classids) values ('" + name + "', '" + Browser.Md5(password) + "', " + flag + ", "
				+ (popedom == null ? "null" : "'" + popedom + "'") + ", " + (classids == null ? "null" : "'" + classids + "'") + ")");
			return Admin(name, password);
		}

		/// <summary>A browser of its own: its own cookies.</summary>
		public Browser NewBrowser()
		{
			return new Browser(BaseUrl);
		}

		/// <summary>Sets one element of config.cs, then clears the site's cache from admin_config.aspx so that it reads it again.</summary>
		public void SetConfig(string name, string value)
		{
			// The file is read as text: either <name>text</name> or the empty <name /> is
			// replaced, and if neither is there the file is written back unchanged.
			string path = Path.Combine(Root, "config.cs");
			string xml = File.ReadAllText(path);
			xml = System.Text.RegularExpressions.Regex.Replace(xml, "<" + name + ">[^<]*</" + name + ">|<" + name + " />",
				"<" + name + ">" + WebUtility.HtmlEncode(value) + "</" + name + ">");
			File.WriteAllText(path, xml);
			if (BaseUrl == null) return;
			Browser admin = NewBrowser();
			admin.LogInAdmin("admin", "admin");
			// Pressing the Clear button on admin_config.aspx makes the running site read the
			// changed file again.
			Browser.Body(admin.PostBack("admin_config.aspx", admin.Get("admin_config.aspx"), new Dictionary<string, string> { { "Clear", "清除缓存" } }));
		}

		public int Execute(string sql)
		{
			// Each call opens its own connection and closes it when the call returns, so nothing
			// stays open between tests.
			using (SqliteConnection c = Open())
			using (SqliteCommand cmd = new SqliteCommand(sql, c))
				return cmd.ExecuteNonQuery();
		}

		public object Scalar(string sql)
		{
			using (SqliteConnection c = Open())
			using (SqliteCommand cmd = new SqliteCommand(sql, c))
				return cmd.ExecuteScalar();
		}

		public long Insert(string sql)
		{
			using (SqliteConnection c = Open())
			using (SqliteCommand cmd = new SqliteCommand(sql + "; select last_insert_rowid();", c))
				return (long)cmd.ExecuteScalar();
		}

		private SqliteConnection Open()
		{
			SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(Root, "dvnews.db") + ";Version=3;");
			c.Open();
			return c;
		}

		/// <summary>
		/// Output and error are read asynchronously into empty handlers so the servers never stall
		/// on a full pipe.
		/// </summary>
		private Process Start(string file, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			Process p = Process.Start(info);
			p.OutputDataReceived += delegate { };
			p.ErrorDataReceived += delegate { };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			processes.Add(p);
			return p;
		}

		/// <summary>
		/// Writes input to the child's standard input and closes it so the child sees the end, then
		/// waits; a nonzero exit code throws with the program's name.
		/// </summary>
		private static void Run(string file, string args, string input)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, args);
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			using (Process p = Process.Start(info))
			{
				p.StandardInput.Write(input);
				p.StandardInput.Close();
				p.WaitForExit();
				if (p.ExitCode != 0) throw new InvalidOperationException(file + " failed");
			}
		}

		public static int FreePort()
		{
			// Port 0 lets the system choose a free port; stopping the listener hands that port
			// back for a server to take.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// Copies files, then recurses into each subfolder, so the whole tree is reproduced under
		/// to.
		/// </summary>
		private static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from))
				CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
		}

		public void Dispose()
		{
			// nginx's master leaves its workers running when it is killed: stop it as nginx stops.
			try { Run("nginx", "-c " + temp + "/nginx.conf -p " + temp + " -s stop", ""); nginx.WaitForExit(5000); } catch (Exception) { }
			// Any process still running after nginx's stop is killed here, including the Mono
			// server; errors are ignored, since a process may already have exited.
			foreach (Process p in processes)
			{
				try { p.Kill(); p.WaitForExit(5000); } catch (Exception) { }
			}
			Mail.Dispose();
			// A failure to delete the temp folder is ignored so it cannot fail the test run.
			try { Directory.Delete(temp, true); } catch (Exception) { }
		}
	}

	/// <summary>
	/// Binds SiteFixture to the "site" collection: xunit makes one instance for all classes in it
	/// and disposes it after the last one finishes.
	/// </summary>
	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<SiteFixture> { }

	/// <summary>A second site for the database tools: its config.cs names tool.db, the database each tool converts.</summary>
	public class ToolSiteFixture : SiteFixture
	{
		/// <summary>
		/// A separate site, ready once Upgrade.aspx answers.
		/// </summary>
		public ToolSiteFixture() : base("tool.db", "Upgrade.aspx") { }
	}

	[CollectionDefinition("tools")]
	public class ToolCollection : ICollectionFixture<ToolSiteFixture> { }

	/// <summary>Requests with a cookie container, as a browser sends them.</summary>
	public class Browser
	{
		/// <summary>
		/// The same container the handler uses, so tests can read the site's cookies and LogInAdmin
		/// can add one.
		/// </summary>
		public readonly CookieContainer Cookies = new CookieContainer();
		private readonly HttpClient client;
		private readonly string baseUrl;

		public Browser(string baseUrl)
		{
			this.baseUrl = baseUrl;
			HttpClientHandler handler = new HttpClientHandler();
			handler.CookieContainer = Cookies;
			// Redirects are not followed, so tests see 302 answers and their headers as the site
			// sent them.
			handler.AllowAutoRedirect = false;
			client = new HttpClient(handler);
			client.Timeout = TimeSpan.FromSeconds(120);
		}

		public string UserAgent
		{
			// ParseAdd adds to the default User-Agent header rather than replacing it, so set it
			// once per browser.
			set { client.DefaultRequestHeaders.UserAgent.ParseAdd(value); }
		}

		public HttpResponseMessage GetResponse(string path)
		{
			return client.GetAsync(baseUrl + path).Result;
		}

		public string Get(string path)
		{
			HttpResponseMessage r = GetResponse(path);
			string body = r.Content.ReadAsStringAsync().Result;
			// A 500 becomes an exception carrying the server's page, so a failing test shows the
			// error; any other status is returned as text.
			if (r.StatusCode == HttpStatusCode.InternalServerError) throw new Exception("500 on " + path + ": " + body);
			return body;
		}

		/// <summary>The cookie admin_login.aspx writes for an administrator: user name and MD5 password.</summary>
		public void LogInAdmin(string username, string password)
		{
			Cookies.Add(new Uri(baseUrl), new Cookie("news_admin", "username=" + username + "&password=" + Md5(password), "/"));
		}

		/// <summary>A password as the site stores it: MD5, upper-case hex.</summary>
		public static string Md5(string text)
		{
			// BitConverter writes upper-case hex pairs split by dashes; removing the dashes leaves
			// 32 hex characters.
			return BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
		}

		/// <summary>Opens a page and sends its form with the given values.</summary>
		public string Submit(string path, IDictionary<string, string> values)
		{
			return Body(PostBack(path, Get(path), values));
		}

		/// <summary>Clicks a link button of a grid row: the __doPostBack target written after <paramref name="rowText"/>, with the form's other values.</summary>
		public HttpResponseMessage Click(string path, string page, string rowText, string linkText, IDictionary<string, string> values = null)
		{
			// The search starts at rowText, so the first matching link after that row is used, not
			// an earlier row's.
			int at = page.IndexOf(rowText);
			if (at < 0) throw new Exception(rowText + " not on the page");
			// The pattern accepts the post-back script written with HTML-encoded quotes (&#39;) or
			// with plain single quotes; each form captures the control name in its own group.
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(page.Substring(at),
				"__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + linkText + "<|__doPostBack\\('([^']+)',''\\)\">" + linkText + "<");
			if (!m.Success) throw new Exception(linkText + " not found after " + rowText);
			string target = m.Groups[1].Success && m.Groups[1].Value != "" ? m.Groups[1].Value : m.Groups[2].Value;
			// __EVENTTARGET is set after the caller's values are copied, so those values cannot
			// replace the target; ASP.NET routes the post-back to that control.
			Dictionary<string, string> form = new Dictionary<string, string>(values ?? new Dictionary<string, string>());
			form["__EVENTTARGET"] = target;
			form["__EVENTARGUMENT"] = "";
			return PostBack(path, page, form);
		}

		/// <summary>What a browser sends of the page's fields: inputs with their values, checked boxes, selected options, text areas.</summary>
		public static Dictionary<string, string> FormValues(string page)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page, "<input [^>]*>"))
			{
				string name = Attribute(m.Value, "name"), type = Attribute(m.Value, "type") ?? "text";
				// Buttons are left out because a browser sends only the one clicked, which the
				// caller supplies; inputs without a double-quoted name are skipped.
				if (name == null || type == "submit" || type == "file" || type == "button" || type == "image") continue;
				// Unchecked boxes and radios are not sent; a checked box without a value sends on,
				// as browsers do.
				if ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
				// Values are decoded because the page writes them HTML-encoded; with several
				// inputs of one name, the last one read wins.
				form[name] = WebUtility.HtmlDecode(Attribute(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
			}
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page, "<textarea [^>]*>([^<]*)</textarea>"))
				form[Attribute(m.Value, "name")] = WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(m.Groups[1].Value, "^\r?\n", ""));
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page, "<select [^>]*>[\\s\\S]*?</select>"))
			{
				System.Text.RegularExpressions.Match option = System.Text.RegularExpressions.Regex.Match(m.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				// Without a selected option the first option is sent, which is what a browser
				// selects by default.
				if (!option.Success) option = System.Text.RegularExpressions.Regex.Match(m.Value, "<option[^>]* value=\"([^\"]*)\"");
				if (option.Success && Attribute(m.Value, "name") != null) form[Attribute(m.Value, "name")] = WebUtility.HtmlDecode(option.Groups[1].Value);
			}
			return form;
		}

		private static string Attribute(string tag, string name)
		{
			// Only double-quoted attributes are found; the whitespace before the name keeps e.g.
			// data-name from matching name.
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return m.Success ? m.Groups[1].Value : null;
		}

		/// <summary>Posts a form as the page posts back: its hidden fields with the given values.</summary>
		public HttpResponseMessage PostBack(string path, string page, IDictionary<string, string> values)
		{
			Dictionary<string, string> form = FormValues(page);
			// The given values replace what the page holds or add fields it lacks.
			foreach (KeyValuePair<string, string> kv in values) form[kv.Key] = kv.Value;
			return Post(path, form);
		}

		public HttpResponseMessage PostMultipart(string path, MultipartFormDataContent form)
		{
			return client.PostAsync(baseUrl + path, form).Result;
		}

		public HttpResponseMessage Post(string path, IDictionary<string, string> form)
		{
			return client.PostAsync(baseUrl + path, new FormUrlEncodedContent(form)).Result;
		}

		public static string Body(HttpResponseMessage r)
		{
			// Same 500 handling as Get, for responses of posts.
			string body = r.Content.ReadAsStringAsync().Result;
			if (r.StatusCode == HttpStatusCode.InternalServerError) throw new Exception("500: " + body);
			return body;
		}
	}
}

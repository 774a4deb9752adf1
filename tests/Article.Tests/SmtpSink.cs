/*
 * A minimal SMTP server for tests that listens on a free loopback port and records each message
 * body it receives. A background thread accepts one connection at a time and replies to each
 * command just enough for a client to finish sending. Message bodies go into a list that is shared
 * with the test thread under a lock. Message polls that list and returns the raw text with decoded
 * copies of its encoded parts appended. Dispose stops the listener, and the resulting exception
 * ends the server thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Article.Tests
{
	/// <summary>The test's own SMTP listener on 127.0.0.1: it takes every message and keeps it.</summary>
	public class SmtpSink : IDisposable
	{
		/// <summary>
		/// The operating system picks this port because the listener binds to port 0, so tests must
		/// read it here to know where to send mail.
		/// </summary>
		public readonly int Port;
		private readonly TcpListener listener;
		/// <summary>
		/// The server thread writes to this list and test threads read it, so every access takes a
		/// lock on it.
		/// </summary>
		private readonly List<string> messages = new List<string>();

		public SmtpSink()
		{
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Thread t = new Thread(Serve);
			// A background thread does not keep the test process alive after the tests finish.
			t.IsBackground = true;
			t.Start();
		}

		/// <summary>
		/// Clients are served one after another, not in parallel. Any exception, including the one
		/// that AcceptTcpClient throws once Dispose stops the listener, ends the loop silently.
		/// </summary>
		private void Serve()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					using (NetworkStream stream = client.GetStream())
					{
						StreamReader reader = new StreamReader(stream, Encoding.ASCII);
						StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
						writer.NewLine = "\r\n";
						writer.AutoFlush = true;
						writer.WriteLine("220 localhost");
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							// Only the first four characters are compared, so "EHLO host" matches
							// "EHLO". HELO, MAIL, RCPT and any other command get the plain 250
							// reply below.
							string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
							if (verb == "EHLO") { writer.WriteLine("250-localhost"); writer.WriteLine("250 8BITMIME"); }
							else if (verb == "DATA")
							{
								writer.WriteLine("354 go on");
								StringBuilder data = new StringBuilder();
								// Reading stops at a line holding only a dot. A dot-stuffed line
								// loses one leading dot, and lines are joined with "\n", which is
								// why Decode's patterns use "\n" rather than "\r\n".
								while ((line = reader.ReadLine()) != null && line != ".")
									data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\n");
								lock (messages) messages.Add(data.ToString());
								writer.WriteLine("250 queued");
							}
							else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
							else writer.WriteLine("250 ok");
						}
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>Waits for the n-th message (from 1) and gives it back with its base64 and quoted-printable parts decoded.</summary>
		public string Message(int n)
		{
			// This polls every 100 ms for up to 20 seconds. The argument n counts from 1, so n = 2
			// returns the list's element at index 1.
			DateTime until = DateTime.Now.AddSeconds(20);
			while (true)
			{
				lock (messages)
					if (messages.Count >= n) return Decode(messages[n - 1]);
				if (DateTime.Now > until) throw new TimeoutException("no message " + n);
				Thread.Sleep(100);
			}
		}

		public int Count
		{
			get { lock (messages) return messages.Count; }
		}

		/// <summary>
		/// The raw text is kept and decoded copies are appended after it, so a test can search for
		/// either the encoded or the readable form.
		/// </summary>
		private static string Decode(string raw)
		{
			StringBuilder text = new StringBuilder(raw);
			foreach (Match m in Regex.Matches(raw, @"=\?utf-8\?B\?([^?]+)\?=", RegexOptions.IgnoreCase))
				text.Append("\n").Append(Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value)));
			// After the header, any further header lines are skipped up to the blank line, and
			// then the consecutive lines of base64 characters are joined and decoded.
			foreach (Match m in Regex.Matches(raw, @"Content-Transfer-Encoding: base64\n(?:[^\n]+\n)*\n((?:[A-Za-z0-9+/=]+\n)+)", RegexOptions.IgnoreCase))
				text.Append("\n").Append(Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value.Replace("\n", ""))));
			foreach (Match m in Regex.Matches(raw, @"=\?utf-8\?Q\?([^?]+)\?=", RegexOptions.IgnoreCase))
				text.Append("\n").Append(QuotedPrintable(m.Groups[1].Value.Replace('_', ' ')));
			// A quoted-printable body ends at the next line starting with "--" or at the end of
			// the text. Soft line breaks "=\n" are removed before decoding.
			foreach (Match m in Regex.Matches(raw, @"Content-Transfer-Encoding: quoted-printable\n(?:[^\n]+\n)*\n([\s\S]*?)(\n--|$)", RegexOptions.IgnoreCase))
				text.Append("\n").Append(QuotedPrintable(m.Groups[1].Value.Replace("=\n", "")));
			return text.ToString();
		}

		/// <summary>
		/// Each "=XX" becomes one byte and every other character adds its UTF-8 bytes. The whole
		/// byte list is then decoded as UTF-8 at once, so "=E4=B8=AD" yields one Chinese character
		/// and "a=41" yields "aA".
		/// </summary>
		private static string QuotedPrintable(string qp)
		{
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < qp.Length; i++)
			{
				if (qp[i] == '=' && i + 2 < qp.Length && Uri.IsHexDigit(qp[i + 1]) && Uri.IsHexDigit(qp[i + 2]))
				{
					bytes.Add(Convert.ToByte(qp.Substring(i + 1, 2), 16));
					i += 2;
				}
				else bytes.AddRange(Encoding.UTF8.GetBytes(qp[i].ToString()));
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}

// Stand-in for the game's own web servers (survey, user and notification endpoints): answers every request on 127.0.0.1 with 200 "OK" and logs what it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

static class Program {
	/// <summary>GameServer [PORT [LOGFILE]] [--count N]: port 8080, log GAMESERVER_LOG or gameserver.log by default; stops on Ctrl+C, SIGTERM or after N requests.</summary>
	static int Main(string[] args) {
		List<string> plain = new List<string>();
		int count = 0;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--count" && i + 1 < args.Length) count = int.Parse(args[++i]);
			else plain.Add(args[i]);
		}
		int port = plain.Count > 0 ? int.Parse(plain[0]) : 8080;
		string log = plain.Count > 1 ? plain[1] : Environment.GetEnvironmentVariable("GAMESERVER_LOG") ?? "gameserver.log";

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		try { listener.Start(); }
		catch (HttpListenerException e) { Console.Error.WriteLine("GameServer: cannot listen on port " + port + ": " + e.Message); return 1; }
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; listener.Stop(); };
		using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; listener.Stop(); });
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/ (log: " + Path.GetFullPath(log) + ")");

		for (int served = 0; count <= 0 || served < count; served++) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { break; }
			string line = Describe(ctx.Request);
			byte[] reply = Encoding.UTF8.GetBytes("OK");
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = "text/plain";
			ctx.Response.ContentLength64 = reply.Length;
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
			Console.WriteLine(line);
			File.AppendAllText(log, line + Environment.NewLine);
		}
		listener.Close();
		return 0;
	}

	/// <summary>"METHOD /path?query", then " | key=value" for each url-decoded form field.</summary>
	static string Describe(HttpListenerRequest req) {
		StringBuilder sb = new StringBuilder(req.HttpMethod + " " + req.RawUrl);
		if (req.HasEntityBody && (req.ContentType ?? "").StartsWith("application/x-www-form-urlencoded")) {
			string body;
			using (StreamReader r = new StreamReader(req.InputStream, req.ContentEncoding)) body = r.ReadToEnd();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
				sb.Append(" | ").Append(WebUtility.UrlDecode(k)).Append('=').Append(WebUtility.UrlDecode(v));
			}
		}
		return sb.ToString();
	}
}

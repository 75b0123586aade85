// Stand-in for Unity's WWW, WWWForm, Network.TestConnection and ConnectionTesterStatus (UnityEngine): real HTTP and TCP to SERVER_URL on this machine; without it, offline.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine {

public class WWWForm {
	internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
	public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
}

/// <summary>A request started at construction: GET, or POST of the form's url-encoded fields, sent to SERVER_URL with the address's path and query.</summary>
public class WWW : CustomYieldInstruction {
	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
	volatile bool done;
	string err, body = "";
	Task sending;

	public WWW(string url) : this(url, null) {}
	public WWW(string url, WWWForm form) {
		Debug.Log("WWW: " + (form == null ? "GET " + url : "POST " + url + " (" + form.fields.Count + " fields)"));
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) { Finish("", "Unsupported URL"); return; }
		Uri server = Server();
		if (server == null) { Finish("", "Could not resolve host: " + uri.Host); return; }
		HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, server.GetLeftPart(UriPartial.Authority) + server.AbsolutePath.TrimEnd('/') + uri.PathAndQuery);
		if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
		sending = Task.Run(() => Send(req));
	}

	async Task Send(HttpRequestMessage req) {
		try {
			using (HttpResponseMessage r = await client.SendAsync(req).ConfigureAwait(false)) {
				string t = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
				Finish(t, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
			}
		} catch (Exception e) {
			Finish("", e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host");
		} finally { req.Dispose(); }
	}
	void Finish(string text, string error) { body = text; err = error; done = true; }

	public bool isDone { get { return done; } }
	/// <summary>A coroutine waiting on the request waits for the reply (the host's frames outrun the network).</summary>
	public override bool keepWaiting { get { if (!done && sending != null) sending.Wait(); return !done; } }
	/// <summary>Null on success; a message when the request failed or the reply was not 2xx.</summary>
	public string error { get { return done ? err : null; } }
	public string text { get { return done ? body : ""; } }

	public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

	/// <summary>SERVER_URL, e.g. http://127.0.0.1:8080, or null when unset.</summary>
	internal static Uri Server() {
		string s = Environment.GetEnvironmentVariable("SERVER_URL");
		Uri u;
		return !string.IsNullOrEmpty(s) && Uri.TryCreate(s, UriKind.Absolute, out u) ? u : null;
	}
}

public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2 }

public static class Network {
	/// <summary>A TCP connect to SERVER_URL's host and port (1 s at most); Error when unset or unreachable.</summary>
	public static ConnectionTesterStatus TestConnection() {
		Uri server = WWW.Server();
		if (server == null) return ConnectionTesterStatus.Error;
		using (TcpClient c = new TcpClient()) {
			try {
				return c.ConnectAsync(server.Host, server.Port).Wait(1000) && c.Connected ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.Error;
			} catch (Exception) { return ConnectionTesterStatus.Error; }
		}
	}
}

}

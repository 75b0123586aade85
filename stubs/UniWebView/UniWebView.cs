// Stand-in for UniWebView 2 (a native web view): nothing is rendered; Load reads the page and reports OnLoadComplete, scripts are logged, and the host's Engine.Web delivers page messages.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>A message from the page: a uniwebview://path?k=v&amp;k=v link, arguments url-decoded.</summary>
public struct UniWebViewMessage {
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	internal UniWebViewMessage(string path, string query) : this() {
		this.path = path;
		args = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(query)) return;
		foreach (string pair in query.Split('&')) {
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
			args[Decode(k)] = Decode(v);
		}
	}

	static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
}

public class UniWebView : MonoBehaviour {
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event LoadCompleteDelegate OnLoadComplete;

	public string url;
	bool loading, shown;
	string page;

	void Awake() { Engine.WebMessage = Deliver; }

	/// <summary>The host's Engine.Web(path, "k=v&amp;k=v"): the message goes to every live web view, as the page's link would send it.</summary>
	static void Deliver(string path, string query) {
		if (path.StartsWith("uniwebview://")) path = path.Substring("uniwebview://".Length);
		int q = path.IndexOf('?');
		if (q >= 0) { query = path.Substring(q + 1); path = path.Substring(0, q); }
		foreach (MonoBehaviour mb in Engine.Behaviours()) {
			UniWebView view = mb as UniWebView;
			if (view == null || view.OnReceivedMessage == null) continue;
			Debug.Log("WebView message: " + path + (string.IsNullOrEmpty(query) ? "" : "?" + query));
			view.OnReceivedMessage(view, new UniWebViewMessage(path, query));
		}
	}

	public void SetUseWideViewPort(bool use) {}

	/// <summary>Reports OnLoadComplete in this view's next Update.</summary>
	public void Load() { loading = true; }

	/// <summary>Reads a file:///android_asset/ page from the Assets folder that the game's build ships; the error, or null.</summary>
	string Read() {
		const string asset = "file:///android_asset/";
		if (string.IsNullOrEmpty(url)) return "No url to load";
		if (!url.StartsWith(asset)) return null;
		string file = Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(asset.Length));
		if (!File.Exists(file)) return "File not found: " + url;
		page = File.ReadAllText(file);
		return null;
	}

	public void Show() { if (!shown) Debug.Log("WebView: show " + url); shown = true; }
	public void Hide() { if (shown) Debug.Log("WebView: hide " + url); shown = false; }
	/// <summary>Not UniWebView's own API (the game's build added them): a fade with Show and Hide.</summary>
	public void fadeIn() { Show(); }
	public void fadeOut() { Hide(); }

	/// <summary>Logs the script; calling a function that the loaded page does not define is an error, as in a browser.</summary>
	public void EvaluatingJavaScript(string javaScript) {
		Debug.Log("WebView JS: " + javaScript);
		string fn = javaScript.Split('(')[0].Trim();
		if (page != null && fn.IndexOf('.') < 0 && !page.Contains("function " + fn + "(")) Debug.LogError("WebView JS: ReferenceError: " + fn + " is not defined");
	}

	void Update() {
		if (loading) {
			loading = false;
			string error = Read();
			Debug.Log(error == null ? "WebView: loaded " + url : "WebView: " + error);
			if (OnLoadComplete != null) OnLoadComplete(this, error == null, error ?? "");
		}
		// The Android back key asks whether the shown view should close.
		if (shown && Input.GetKeyDown(KeyCode.Escape)) {
			bool close = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
			if (close) { Hide(); Destroy(this); }
		}
	}
}

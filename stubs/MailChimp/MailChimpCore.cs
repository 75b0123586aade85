// Stand-in for the MailChimp (API 1.3, XML) Unity plugin: the subscriber list is a local file (MAILCHIMP_FILE), the reply an XmlDocument with MailChimp's codes; nothing is sent.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;

public class MailChimpCore : MonoBehaviour {
	static MailChimpCore instance;
	/// <summary>True when the last reply was an error; its code is in the reply's code element.</summary>
	public bool isErrored;

	static MailChimpCore() { Engine.OnReset += () => instance = null; }

	static string ListFile {
		get {
			string f = Environment.GetEnvironmentVariable("MAILCHIMP_FILE");
			return string.IsNullOrEmpty(f) ? Path.Combine(Path.GetTempPath(), "mailchimp-subscribers.txt") : f;
		}
	}

	/// <summary>The scene's MailChimpCore, or a new one.</summary>
	public static MailChimpCore Instance() {
		if (instance == null) instance = FindObjectOfType<MailChimpCore>();
		if (instance == null) instance = new GameObject("MailChimpCore").AddComponent<MailChimpCore>();
		return instance;
	}

	/// <summary>Answers in the next frame: code 502 for an address that is not name@domain.tld, 214 when already listed, otherwise adds it to the file and answers true.</summary>
	public void Subscribe(string apiKey, string listId, string email, Action<XmlDocument> callback) {
		string address = (email ?? "").Trim();
		XmlDocument doc = new XmlDocument();
		if (!Valid(address)) {
			Debug.Log("MailChimp: would subscribe '" + address + "' to list '" + listId + "': invalid address (502)");
			doc.LoadXml("<MCAPI type=\"array\"><error type=\"string\">Invalid Email Address: " + Escape(address) + "</error><code type=\"integer\">502</code></MCAPI>");
			isErrored = true;
		} else if (Listed(address)) {
			Debug.Log("MailChimp: would subscribe " + address + " to list '" + listId + "': already subscribed (214)");
			doc.LoadXml("<MCAPI type=\"array\"><error type=\"string\">" + Escape(address) + " is already subscribed to list</error><code type=\"integer\">214</code></MCAPI>");
			isErrored = true;
		} else {
			string dir = Path.GetDirectoryName(Path.GetFullPath(ListFile));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.AppendAllText(ListFile, address + Environment.NewLine);
			Debug.Log("MailChimp: would subscribe " + address + " to list '" + listId + "': subscribed");
			doc.LoadXml("<MCAPI type=\"boolean\">true</MCAPI>");
			isErrored = false;
		}
		if (callback != null) StartCoroutine(Reply(callback, doc));
	}

	/// <summary>The reply comes in a later frame, as a web request's would; callers mark the request pending after Subscribe returns.</summary>
	IEnumerator Reply(Action<XmlDocument> callback, XmlDocument doc) {
		yield return null;
		callback(doc);
	}

	static bool Valid(string a) {
		int at = a.IndexOf('@');
		if (at <= 0 || at != a.LastIndexOf('@') || a.IndexOfAny(new[] { ' ', '\t', '<', '>', ',' }) >= 0) return false;
		string domain = a.Substring(at + 1);
		int dot = domain.LastIndexOf('.');
		return dot > 0 && dot < domain.Length - 1;
	}

	static bool Listed(string a) {
		if (!File.Exists(ListFile)) return false;
		foreach (string line in File.ReadAllLines(ListFile)) if (string.Equals(line.Trim(), a, StringComparison.OrdinalIgnoreCase)) return true;
		return false;
	}

	static string Escape(string s) { return System.Security.SecurityElement.Escape(s); }
}

// Stand-in for the Google Analytics Plugin for Unity (v3): nothing is sent; each hit is logged in one line.
using System.Text;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
	public static GoogleAnalyticsV3 instance;
	public string bundleVersion;

	/// <summary>
	/// Engine.OnReset clears the instance, so after a reset getInstance gives null until another
	/// Awake runs; the plugin itself has no such reset.
	/// </summary>
	static GoogleAnalyticsV3() { Engine.OnReset += () => instance = null; }

	public static GoogleAnalyticsV3 getInstance() { return instance; }

	void Awake() {
		instance = this;
		if (string.IsNullOrEmpty(bundleVersion)) bundleVersion = Application.version;
	}

	public void LogScreen(string title) { Debug.Log("GA: screen " + title); }

	public void LogEvent(EventHitBuilder builder) { Debug.Log("GA: event " + builder); }

	public void SetUserIDOverride(string userId) { Debug.Log("GA: user id " + userId); }
}

/// <summary>An event hit: category/action[/label][=value].</summary>
public class EventHitBuilder {
	string category, action, label;
	long? value;

	public EventHitBuilder SetEventCategory(string c) { category = c; return this; }
	public EventHitBuilder SetEventAction(string a) { action = a; return this; }
	public EventHitBuilder SetEventLabel(string l) { label = l; return this; }
	public EventHitBuilder SetEventValue(long v) { value = v; return this; }

	public override string ToString() {
		StringBuilder sb = new StringBuilder(category).Append('/').Append(action);
		if (label != null) sb.Append('/').Append(label);
		if (value.HasValue) sb.Append('=').Append(value.Value);
		return sb.ToString();
	}
}

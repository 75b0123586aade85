// Stand-in for the Localytics Unity plugin: nothing is sent; each call is logged in one line.
using UnityEngine;

public class LocalyticsAnalytics {
	static LocalyticsAnalytics instance;
	int tagged;

	static LocalyticsAnalytics() { Engine.OnReset += () => instance = null; }

	public static LocalyticsAnalytics Instance() {
		if (instance == null) instance = new LocalyticsAnalytics();
		return instance;
	}

	public void Init(string appKey) { Debug.Log("Localytics: init " + appKey); }
	public void TagScreen(string screen) { tagged++; Debug.Log("Localytics: screen " + screen); }
	public void TagEvent(string eventName, string[] attributes) {
		tagged++;
		Debug.Log("Localytics: event " + eventName + (attributes == null ? "" : " [" + string.Join(", ", attributes) + "]"));
	}
	/// <summary>Would upload what was tagged since the last upload.</summary>
	public void Upload() {
		if (tagged == 0) return;
		Debug.Log("Localytics: upload " + tagged + " item(s)");
		tagged = 0;
	}
}

public static class LocalyticsAnalyticsAgent {
	/// <summary>Keeps the first listener object across scenes and destroys later copies.</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject gameObject, string typeName) {
		if (instanceFound) { Object.Destroy(gameObject); return; }
		instanceFound = true;
		Object.DontDestroyOnLoad(gameObject);
	}
}

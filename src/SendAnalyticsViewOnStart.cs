/*
 * Forwards screen views, events and a user id from static calls to up to three analytics
 * components on one GameObject, and runs a few web requests as coroutines. Awake stores the most
 * recently woken instance in the static analytics field, and OnDestroy clears that field only
 * while it still points at the instance being destroyed. Each static sender returns silently when
 * no instance is registered or when gav3 is null. Unity Analytics and Localytics are optional:
 * each receives a call only if its component was found. Start pushes the player's user id at most
 * once per run, then logs viewStr as a screen.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;

public class SendAnalyticsViewOnStart : MonoBehaviour 
{
	protected static string URL = "https://www.game-server.example/beta/breathcounter";
	
	/// <summary>
	/// Instance that every static method routes through; null before the first Awake and after that
	/// instance is destroyed.
	/// </summary>
	protected static SendAnalyticsViewOnStart analytics = null;
	/// <summary>
	/// Static, so the flag survives scene loads and the user id is pushed only once per run.
	/// </summary>
	protected static bool hasInit = false;
	
	/// <summary>
	/// Can be assigned in the inspector; Awake falls back to a component on the same GameObject
	/// only when it is left empty.
	/// </summary>
	public GoogleAnalyticsV3 gav3;
	protected UnityAnalyticsIntegration uai;
	protected LocalyticsIntegration lcli;
	
	/// <summary>
	/// Screen name logged by Start; blank or whitespace leaves Start doing only the one-time user
	/// id push.
	/// </summary>
	public string viewStr = string.Empty;
	
	public static void SendFullBreathPing()
	{
		if(analytics == null)
		{
			return;
		}
	}
	
	public static void SendScreen(string str)
	{
		// Blank or whitespace-only names are dropped before any tracker is reached.
		if(str == string.Empty || str.Trim() == string.Empty)
			return;
		
		if(analytics == null)
		{
			return;
		}
		if(analytics.gav3 == null)
		{
			return;
		}
		// Google must be present; the other two trackers are reached only after this call.
		analytics.gav3.LogScreen(str);
		
		// Unity Analytics gets the view as a custom event named ScreenChange with a single Screen
		// parameter.
		if(analytics.uai != null)
			analytics.uai.SendCustomEvent("ScreenChange", "Screen", str);
		
		if(analytics.lcli != null)
			analytics.lcli.SendScreen(str);
	}
	public static void SendEvent(string cat, string act, bool useUA = true)
	{
		if(cat == string.Empty || cat.Trim() == string.Empty)
			return;
		if(act == string.Empty || act.Trim() == string.Empty)
			return;
		
		if(analytics == null)
		{
			return;
		}
		if(analytics.gav3 == null)
		{
			return;
		}
		
		analytics.gav3.LogEvent(
			new EventHitBuilder()
			.SetEventCategory(cat)
			.SetEventAction(act)
			);
		
		// useUA lets a caller keep this event out of Unity Analytics while Google and Localytics
		// still receive it.
		if(useUA && analytics.uai != null)
			analytics.uai.SendCustomEvent(cat, "Action", act);
		
		if(analytics.lcli != null)
			analytics.lcli.SendEvent(cat, new string[] { "Action:" + act });
	}
	public static void SendEvent(string cat, string act, string label, bool useUA = true)
	{
		if(cat == string.Empty || cat.Trim() == string.Empty)
			return;
		if(act == string.Empty || act.Trim() == string.Empty)
			return;
		
		if(analytics == null)
		{
			return;
		}
		if(analytics.gav3 == null)
		{
			return;
		}
		
		analytics.gav3.LogEvent(
			new EventHitBuilder()
			.SetEventCategory(cat)
			.SetEventAction(act)
			.SetEventLabel(label)
			);
		
		if(useUA && analytics.uai != null)
			analytics.uai.SendCustomEvent(cat, new string[] { "Action", "Label" }, new string[] { act, label });
		
		if(analytics.lcli != null)
			analytics.lcli.SendEvent(cat, new string[] { "Action:" + act, "Label:" + label });
	}
	/// <summary>
	/// This overload has no useUA switch, so Unity Analytics always gets the event when present;
	/// the value is sent to it as text, e.g. 42 becomes "42".
	/// </summary>
	public static void SendEvent(string cat, string act, long val)
	{
		if(cat == string.Empty || cat.Trim() == string.Empty)
			return;
		if(act == string.Empty || act.Trim() == string.Empty)
			return;
		
		if(analytics == null)
		{
			return;
		}
		if(analytics.gav3 == null)
		{
			return;
		}
		
		analytics.gav3.LogEvent(
			new EventHitBuilder()
			.SetEventCategory(cat)
			.SetEventAction(act)
			.SetEventValue(val)
			);
		
		if(analytics.uai != null)
			analytics.uai.SendCustomEvent(cat, new string[] { "Action", "Value" }, new string[] { act, "" + val });
		
		if(analytics.lcli != null)
			analytics.lcli.SendEvent(cat, new string[] { "Action:" + act, "Value:" + val.ToString() });
	}
	public static void SendEvent(string cat, string act, string label, long val)
	{
		if(cat == string.Empty || cat.Trim() == string.Empty)
			return;
		if(act == string.Empty || act.Trim() == string.Empty)
			return;
		
		if(analytics == null)
		{
			return;
		}
		if(analytics.gav3 == null)
		{
			return;
		}
		
		analytics.gav3.LogEvent(
			new EventHitBuilder()
			.SetEventCategory(cat)
			.SetEventAction(act)
			.SetEventLabel(label)
			.SetEventValue(val)
			);
		
		if(analytics.uai != null)
			analytics.uai.SendCustomEvent(cat, new string[] { "Action", "Label", "Value" }, new string[] { act, label, "" + val });
		
		if(analytics.lcli != null)
			analytics.lcli.SendEvent(cat, new string[] { "Action:" + act, "Label:" + label, "Value:" + val.ToString() });
	}
	
	/// <summary>
	/// Only guards on the instance; SetUserId repeats that check and adds the gav3 check.
	/// </summary>
	public static void CreateUserId(string val)
	{
		if(analytics == null)
			return;
		
		SetUserId(val);
	}
	public static void DeleteNotificationInGame(string val)
	{
		if(analytics == null)
			return;
		Debug.Log("From DeleteNotificationInGame: Val is " + val);
		// The coroutine runs on the registered instance, so it depends on that object staying
		// alive until the request finishes.
		analytics.StartCoroutine(analytics.DeleteNotification(val));
	}
	public static void CreateUserTestNew()
	{
		if(analytics == null)
			return;
		analytics.StartCoroutine(analytics.CreateUserTest());
	}
	/// <summary>
	/// Google receives the id as an override and Unity Analytics also gets it; Localytics is not
	/// given the id here.
	/// </summary>
	public static void SetUserId(string val)
	{
		if(analytics == null)
		{
			return;
		}
		if(analytics.gav3 == null)
		{
			return;
		}
		
		analytics.gav3.SetUserIDOverride(val);
		
		if(analytics.uai != null)
			analytics.uai.SetUserId(val);
	}
	protected System.Collections.IEnumerator DeleteNotification(string val)
	{
		WWWForm form = new WWWForm();
		form.AddField("id", val);
		
		// val is appended to the query string exactly as passed.
		WWW w = new WWW("https://www.game-server.example/deletenotification?id=" + val);
		
		Debug.Log("GET https://www.game-server.example/deletenotification?id=" + val);
		Debug.Log("Val is " + val);
		// Suspends until the request completes; w.error is null or empty on success, which selects
		// the success branch.
		yield return w;
		if(!string.IsNullOrEmpty(w.error))
		{
			Debug.Log("FAIL??" + w.error);
		}
		else
		{
			Debug.Log("SUCCESS " + w.text);
		}
	}
	protected System.Collections.IEnumerator CreateUserTest()
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id", "Test User 2");
		
		// Posts a form with a fixed user_id value and logs the error or the response body.
		WWW w = new WWW("https://www.game-server.example/survey/createuser", form);
		yield return w;
		if(!string.IsNullOrEmpty(w.error))
		{
			Debug.Log("FAIL??" + w.error);
		}
		else
		{
			Debug.Log("Delete SUCCESS " + w.text);
		}
	}
	/// <summary>
	/// Same request as CreateUserTest, but with the caller's id in the user_id field.
	/// </summary>
	protected System.Collections.IEnumerator CreateUser(string val)
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id", val);
		
		WWW w = new WWW("https://www.game-server.example/survey/createuser", form);
		yield return w;
		if(!string.IsNullOrEmpty(w.error))
		{
			Debug.Log("FAIL??" + w.error);
		}
		else
		{
			Debug.Log("SUCCESS " + w.text);
		}
	}
	protected System.Collections.IEnumerator SendBreath()
	{
		WWWForm form = new WWWForm();
		form.AddField("key", "YOUR_BREATH_COUNTER_KEY");
		
		// Posts the single key field to URL and waits for completion.
		WWW w = new WWW(URL, form);
		yield return w;
		if(!string.IsNullOrEmpty(w.error))
		{
		}
	}
	
	protected void Awake()
	{
		if(gav3 == null)
			gav3 = GetComponent<GoogleAnalyticsV3>();
		
		// Each Awake overwrites the static field, so when several instances exist the last one to
		// wake receives all static calls.
		analytics = this;
		
		// Looked up every Awake; either may be null, and the senders check for that.
		uai = GetComponent<UnityAnalyticsIntegration>();
		lcli = GetComponent<LocalyticsIntegration>();
	}
	
	protected void Start()
	{
		// Only a scene with a tracker pushes the id and marks it done.
		if(!hasInit && gav3 != null)
		{
			hasInit = true;
			// Runs before the viewStr check, so a scene with a tracker but no view name still
			// sends the id.
			SetUserId(PlayerMetaData.GetUserID());
		}
		
		if(viewStr == string.Empty || viewStr.Trim() == string.Empty)
			return;
		if(gav3 == null)
		{
			// loadedLevelName names the scene whose object lacks a tracker.
			Debug.LogWarning("gav3 is null!! in " + Application.loadedLevelName);
			return;
		}
		
		gav3.LogScreen(viewStr);
		
		if(uai != null)
			uai.SendCustomEvent("ScreenChange", "screen", viewStr);
		
		if(lcli != null)
			lcli.SendScreen(viewStr);
	}
	
	protected void OnDestroy()
	{
		//make sure anyone who was trying to use this gets null
		if(analytics == this)
			analytics = null;
	}
	
	protected void Update()
	{
		
	}
}

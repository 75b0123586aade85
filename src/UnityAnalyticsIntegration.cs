using UnityEngine;
using System.Collections.Generic;

public class UnityAnalyticsIntegration : MonoBehaviour {

	public const string projectId = "YOUR_PROJECT_ID";
	/// <summary>
	/// Shared across instances, so the version event is sent at most once per run.
	/// </summary>
	protected static bool hasStarted;
	protected static bool hasVerNumber;

	// Instance
	public static UnityAnalyticsIntegration uai = null;
	
	// Called when Instantiated
	void Awake()
	{
		uai = this;
	}

	// Use this for initialization
	void Start()
	{
		CheckHasStarted();
	}

	public void SetUserId(string val)
	{
    }

	// Send some event with some asset w/ dict
    public void SendCustomEvent(string eventName, Dictionary<string, object> dict)
    {
		CheckHasStarted();
    }

	// Send some event with some asset w/ arrays
    public void SendCustomEvent(string eventName, string[] key, string[] val)
    {
        CheckHasStarted();

		var data = new Dictionary<string, object>();

		if(key != null && val != null)
		{
			// Pairs key[i] with val[i]; val must be at least as long as key.
			for(int i = 0; i < key.Length; i++)
			{
				data[key[i]] = val[i];
			}
		}
    }
 
	// Send some event with some asset w/ sinbgle key/val
    public void SendCustomEvent(string eventName, string key, string val)
    {
        CheckHasStarted();

        Dictionary<string, object> data = new Dictionary<string, object>() { { key, val } };
    }

	void OnDestroy()
	{
		if(uai == this)
		{
			uai = null;
		}
	}

	protected void CheckHasStarted(){
		if(!hasStarted)
		{
			hasStarted = true;
		}
		if(!hasVerNumber && GoogleAnalyticsV3.getInstance() != null)
		{
			hasVerNumber = true;
			// hasVerNumber is set before this call, because SendCustomEvent calls back into
			// CheckHasStarted and would otherwise recurse.
			SendCustomEvent("Version", "Version number", "v" + GoogleAnalyticsV3.instance.bundleVersion);
		}
	}
}

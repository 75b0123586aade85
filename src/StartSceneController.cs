/*
 * Startup scene: initializes global settings and the notification service, then moves on to the
 * next scene. A returning player whose stored version string is missing or does not match goes to
 * the message scene; everyone else goes to the infinite level.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartSceneController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GlobalSettings.DoInitSettings();
		OneSignal.Init ("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification, false);
	}

	// Update is called once per frame
	void Update () {
		if(!PlayerMetaData.IsFirstTime() && (!PlayerMetaData.HasVersionStr () || !PlayerMetaData.VersionMatch ())) {
			SceneLoader.LoadScene ("AddMessage", false);
		} else {
			SceneLoader.LoadScene ("Level_Infinite", false);
		}
	}

	/// <summary>
	/// The notification callback only logs the message text; the extra data and active flag go
	/// unused.
	/// </summary>
	private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
	{
		Debug.Log ("HandleNotification:message" + message);
	}
}

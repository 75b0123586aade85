// Stand-in for the OneSignal push-notification SDK (1.x static API): ids made here, registration and posted notifications logged, nothing sent.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal {
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
	public delegate void IdsAvailable(string playerID, string pushToken);
	public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
	public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

	static string playerId, pushToken;

	/// <summary>
	/// The notification delegate and autoRegister are ignored, so no notification ever reaches the
	/// game; OneSignal calls that delegate for each received notification.
	/// </summary>
	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate, bool autoRegister) {
		playerId = Guid.NewGuid().ToString();
		pushToken = Guid.NewGuid().ToString("N");
		Debug.Log("OneSignal: registered for push notifications, app " + appId + ", project " + googleProjectNumber + ", player " + playerId);
	}

	public static void GetIdsAvailable(IdsAvailable callback) { callback(playerId, pushToken); }

	public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure) {
		if (playerId == null) {
			onFailure(new Dictionary<string, object> { { "errors", new List<object> { "not registered" } } });
			return;
		}
		Debug.Log("OneSignal: would post notification " + System.Text.Json.JsonSerializer.Serialize(data));
		onSuccess(new Dictionary<string, object> { { "id", Guid.NewGuid().ToString() }, { "recipients", 1L } });
	}
}

/*
 * Keeps survey question/answer pairs in PlayerPrefs until a connection test passes, then sends
 * each pair as an analytics event and deletes the sent keys. The latest instance is held in the
 * static ffc, which the static entry points use. Without an instance, answers are only cached, and
 * InitQAFromCache picks them up on a later Start. Work is scheduled by putting methods in
 * updateDelegate, which Update calls each frame: the test step runs first, and the send step acts
 * once doneTesting is set, then clears the delegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedbackFormCacher : MonoBehaviour {
	//will try caching Q and A with network confirmation
	//use PlayerPrefs to cache it

	protected const string qPre = "FeedbackQ_";
	/// <summary>
	/// Keys are a prefix plus the pair index, so the third pair is stored under qPre + 2 and aPre +
	/// 2.
	/// </summary>
	protected const string aPre = "FeedbackA_";
	protected static FeedbackFormCacher ffc;

	protected string[] questions;
	protected string[] answers;
	protected string testMessage = null;
	protected bool doneTesting = false;
	protected bool hasConnection = false;
	protected GlobalSettings.DelegateVoid updateDelegate;

	public static void TryTestConnection() {
		if(ffc == null)//init needed
			return;
		if(ffc.updateDelegate == null)//a pending send tests on its own
			ffc.updateDelegate = ffc.UpdateTestConnectionAndSendFeedback;
	}
	
	public static void TrySendBatchFeedback(string[] surveyQuestions, string[] surveyAnswers) {
		if (surveyQuestions == null)//not answered yet
			return;

		SaveQAToCache(surveyQuestions, surveyAnswers);

		if(ffc == null) {
			return;//init needed
		}

		Debug.Log ("FFC init?");
		ffc.questions = surveyQuestions;
		ffc.answers = surveyAnswers;
		ffc.doneTesting = false;//each batch tests the connection again
		ffc.updateDelegate = ffc.UpdateTestConnectionAndSendFeedback;
		// Both steps sit in one multicast delegate, so on the frame TestConnection sets
		// doneTesting, the send step runs straight after it in the same Update.
		ffc.updateDelegate += ffc.UpdateSendFeedbackWhenDoneTest;
	}

	protected static void SaveQAToCache(string[] surveyQuestions, string[] surveyAnswers) {
		int i;
		for(i = 0; i < surveyQuestions.Length; i++) {
			// Pairs are written from index 0 up to the first null or empty answer and no further,
			// so the cached keys stay contiguous for InitQAFromCache.
			if(surveyAnswers[i] == null || surveyAnswers[i] == string.Empty)
				break;
			PlayerPrefs.SetString(qPre + i, surveyQuestions[i]);
			PlayerPrefs.SetString(aPre + i, surveyAnswers[i]);
		}
		Debug.Log (i + " QA cached");
	}

	private void OnDestroy() {
		if(ffc == this) //last one to go
			ffc = null;
	}

	private void Awake() {
		ffc = this;
	}

	private void Start() {
		InitQAFromCache ();
	}

	protected void InitQAFromCache() {
		string qString, aString;
		List<string> cachedQuestions = new List<string> ();
		List<string> cachedAnswers = new List<string> ();
		int count = 30;//max count = same value in app root (EGG game)
		for(int i = 0; i < count; i++) {
			qString = PlayerPrefs.GetString (qPre + i, string.Empty);	
			aString = PlayerPrefs.GetString (aPre + i, string.Empty);

			// Loading stops at the first index that is missing a question or an answer.
			if(qString == string.Empty || aString == string.Empty)
				break;

			cachedQuestions.Add (qString);
			cachedAnswers.Add (aString);
		}
		
		questions = cachedQuestions.ToArray();
		answers = cachedAnswers.ToArray ();

		if(cachedAnswers.Count > 0) {
			updateDelegate = UpdateTestConnectionAndSendFeedback;
			updateDelegate += UpdateSendFeedbackWhenDoneTest;
		}
	}

	private void Update() {
		if(updateDelegate != null)
			updateDelegate();
		
	}

	protected void UpdateTestConnectionAndSendFeedback() {
		if(!doneTesting) {
			TestConnection();
			return;
		}
	}

	protected void UpdateSendFeedbackWhenDoneTest() {
		if(!doneTesting)
			return;

		if(hasConnection) {
			SendBatchFeedback(questions, answers);
			updateDelegate = null;
		} else {
			Debug.Log ("No connection, caching it");
			SaveQAToCache(questions, answers);
			updateDelegate = null;
		}
	}

	protected void SendBatchFeedback(string[] surveyQuestions, string[] surveyAnswers) {
		int i;
		for(i = 0; i < surveyQuestions.Length; i++) {
			if(surveyAnswers[i] == null || surveyAnswers[i] == string.Empty)
				break;
			SendAnalyticsViewOnStart.SendEvent("Feedback", surveyQuestions[i], surveyAnswers[i], false);
			if(UnityAnalyticsIntegration.uai != null)
				UnityAnalyticsIntegration.uai.SendCustomEvent("Feedback", surveyQuestions[i], surveyAnswers[i]);
		}

		// Only the first i keys, the ones just sent, are deleted.
		for(int j = 0; j < i; j++) {
			PlayerPrefs.DeleteKey(qPre + j);
			PlayerPrefs.DeleteKey(aPre + j);
		}
		Debug.Log ("Sent Feedback");
	}

	protected void TestConnection()
	{
		ConnectionTesterStatus connectionTestResult = Network.TestConnection();
		switch (connectionTestResult) {
		// On Error the test finishes without setting hasConnection, so unless an earlier test
		// succeeded, the send step caches the answers again. Undetermined leaves doneTesting
		// false, so the next frame tests again.
		case ConnectionTesterStatus.Error:
			testMessage = "Problem determining NAT capabilities";
			doneTesting = true;
			break;

		case ConnectionTesterStatus.Undetermined:
			testMessage = "Undetermined NAT capabilities";
			doneTesting = false;
			break;

		default:
			doneTesting = true;
			hasConnection = true;
			break;
		}
		if(doneTesting) {
			Debug.Log ("Connection result: " + connectionTestResult);
		}
	}

}

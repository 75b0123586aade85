/*
 * Holds questionnaire answer pairs until they can be uploaded. Each batch is written to
 * PlayerPrefs under indexed keys before any send, and Start reloads those keys, so unsent pairs
 * are picked up on a later run. Sending runs through a per-frame delegate chain:
 * UpdateTestConnectionAndSendFeedback polls Network.TestConnection until it settles, then
 * UpdateSendFeedbackWhenDoneTest either sends the analytics events and posts the form, or caches
 * the pairs again. Static entry points reach the single instance through gad7Sc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Send the results to the server and as long 
/// as this is running it'll try to send the info in case anything
/// after it has been closed
/// </summary>
public class GAD7SendCacher : MonoBehaviour
{
	//cacheing the questions and answers
	protected const string qPre = "GAD7Q_";
	/// <summary>
	/// Keys are the prefix plus an index, such as GAD7Q_0 and GAD7A_0 for the first pair.
	/// </summary>
	protected const string aPre = "GAD7A_";

	protected static GAD7SendCacher gad7Sc = null;
	protected string[] questions;
	protected string[] answers;
	protected string testMessage;
	protected bool doneTesting = false;
	/// <summary>
	/// Set to true only by the default branch of TestConnection.
	/// </summary>
	protected bool hasConnection = false;

	protected GlobalSettings.DelegateVoid updateDelegate = null;


	public static void TryTestConnection()
	{
		if (gad7Sc == null)
		{
			Debug.Log("Gad form didn't manage to test connection");
			return;
		}

		if (gad7Sc.updateDelegate == null)//a pending send tests on its own
			gad7Sc.updateDelegate = gad7Sc.UpdateTestConnectionAndSendFeedback;
		Debug.Log("Connection Test...");
	}

	public static void TrySendBatchFeedback(string[] surveyQuestions, string[] surveyAnswers)
	{
		if(surveyQuestions == null)
		{
			return;
		}

		// The pairs are cached even when no instance exists to send them now.
		SaveQAToCache(surveyQuestions, surveyAnswers);

		if (gad7Sc == null)
		{
			return;
		}

		gad7Sc.questions = surveyQuestions;
		gad7Sc.answers = surveyAnswers;
		gad7Sc.doneTesting = false;//each batch tests the connection again
		gad7Sc.updateDelegate = gad7Sc.UpdateTestConnectionAndSendFeedback;
		// With +=, both methods run every frame in order: first the test, then the check that
		// sends once the test is done.
		gad7Sc.updateDelegate += gad7Sc.UpdateSendFeedbackWhenDoneTest;

		Debug.Log("Connection Test...");
	}

	protected static void SaveQAToCache(string[] surveyQuestions, string[] surveyAnswers)
	{
		int i = 0;
		// Stops at the first empty answer, so pairs after a gap are not cached. The answer array
		// must be at least as long as the question array.
		for (; i < surveyQuestions.Length; i++)
		{
			if(surveyAnswers[i] == null || surveyAnswers[i] == string.Empty)
			{
				break;
			}
			PlayerPrefs.SetString(qPre + i, surveyQuestions[i]);
			PlayerPrefs.SetString(aPre + i, surveyAnswers[i]);
		}

		Debug.Log(i + " GAD7 cached");
	}


	void OnDestroy()
	{
		if(gad7Sc == this)
		{
			gad7Sc = null;
		}
	}

	void Awake()
	{
		gad7Sc = this;
		Debug.Log("Gad 7 awake");
	}
	// Use this for initialization
	void Start()
	{
		InitQAFromCache();

		Debug.Log("Gad 7 start");
	}

	protected void InitQAFromCache()
	{
		string q = string.Empty;
		string a = string.Empty;

		//get all the questions that are left in the cache
		int max = 30;
		List<string> qs = new List<string>();
		List<string> ans = new List<string>();
		for (int i = 0; i < max; i++)
		{
			q = PlayerPrefs.GetString(qPre + i, string.Empty);
			a = PlayerPrefs.GetString(aPre + i, string.Empty);
			if (q == string.Empty || a == string.Empty)
			{
				break;
			}
			qs.Add(q);
			ans.Add(a);
		}

		this.questions = qs.ToArray();
		this.answers = ans.ToArray();

		// A send is scheduled only when something was cached.
		if(ans.Count > 0)
		{
			updateDelegate = UpdateTestConnectionAndSendFeedback;
			updateDelegate += UpdateSendFeedbackWhenDoneTest;
			Debug.Log("Connection Test...");
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (updateDelegate != null)
		{
			updateDelegate();
		}
	}

	protected void UpdateTestConnectionAndSendFeedback()
	{
		if (doneTesting == false)
		{
			TestConnection();
			return;
		}
	}

	protected void UpdateSendFeedbackWhenDoneTest()
	{
		if (doneTesting == false)
		{
			return;
		}

		if (hasConnection)
		{
			SendBatchFeedback(this.questions, this.answers);
			// Clearing the delegate ends the chain, so the send happens only once.
			updateDelegate = null;
		}
		else
		{
			Debug.Log("No connection, caching it");
			SaveQAToCache(questions, answers);
			updateDelegate = null;
		}
	}

	/// <summary>
	/// Keys are deleted before the request starts, without waiting for the server reply; a failed
	/// upload caches the pairs again, so it is retried on a later start.
	/// </summary>
	protected void SendBatchFeedback(string[] surveyQuestions, string[] surveyAnswers)
	{
		int endCount = 0;
		for (; endCount < surveyQuestions.Length; endCount++)
		{
			Debug.Log(surveyQuestions[endCount] + " " + surveyAnswers[endCount]);
			if (surveyAnswers[endCount] == null || surveyAnswers[endCount] == string.Empty)
			{
				break;
			}
			SendAnalyticsViewOnStart.SendEvent("GAD7", surveyQuestions[endCount], surveyAnswers[endCount], false);
			if (UnityAnalyticsIntegration.uai != null)
			{
				UnityAnalyticsIntegration.uai.SendCustomEvent("GAD7", surveyQuestions[endCount], surveyAnswers[endCount]);
			}
		}

		// Deletes only the indexes that were just sent.
		for (int i = 0; i < endCount; i++)
		{
			PlayerPrefs.DeleteKey(qPre + i);
			PlayerPrefs.DeleteKey(aPre + i);
		}
		Debug.Log("Sent Feedback");
		StartCoroutine(SendGAD7Data(surveyQuestions, surveyAnswers));
	}

	protected void TestConnection()
	{
		ConnectionTesterStatus result = Network.TestConnection();
		switch (result)
		{
			case (ConnectionTesterStatus.Error):
				testMessage = "Problem determining NAT capabilities";
				doneTesting = true;
				break;

			case (ConnectionTesterStatus.Undetermined):
				testMessage = "Undetermined NAT capabilities";
				// An undetermined result leaves doneTesting false, so the test runs again on the
				// next frame.
				doneTesting = false;
				break;

			default:
				doneTesting = true;
				hasConnection = true;
				break;
		}

		if (doneTesting)
		{
			Debug.Log("Connection result: " + result);
		}
	}

	protected IEnumerator SendGAD7Data(string[] questions, string[] answers)
	{
		if (questions == null)
		{
			yield break;
		}
		WWWForm form = new WWWForm();
		string append = "?";
		for (int i = 0; i < questions.Length; i++)
		{
			// Each question becomes a form field name with its answer as the value.
			form.AddField(questions[i], answers[i]);
			if (i == 0)
			{
				append += questions[i] + "=" + answers[i];
			}
			else
			{
				append += "&" + questions[i] + "=" + answers[i];
			}
		}

		append += "&user_id=" + PlayerMetaData.GetUserID();

		append = string.Empty;
		WWW w = new WWW("https://www.game-site.example/survey/gad7" + append, form);
		yield return w;

		// Any request error caches the pairs again for a later retry.
		if (!string.IsNullOrEmpty(w.error))
		{
			Debug.Log("FAIL??" + w.error);
			SaveQAToCache(questions, answers);
		}
		else
		{
			Debug.Log("SUCCESS " + w.text);
		}
	}
}

/*
 * Runs a multi-page in-app feedback survey and handles mailing list sign-ups. The most recently
 * awakened instance is kept in the static ssmc so that static entry points can reach it, and
 * answers collect in static parallel question and answer lists. YesStartDoFeedback clears the
 * lists and shows page 0, and NextPage moves forward. Going past the last page sends the batch,
 * marks feedback as done in PlayerPrefs and starts CloseAll. CloseAll fades the content out and
 * sets a per-frame delegate that deactivates the object after one second and releases
 * FeedbackMenu.wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TouchScript;

// super class for the feedback form and the mailing list form, contains their Mailchimp and Survey Monkey connections
public class SurveyStuffAndMailchimp : MonoBehaviour {

	// List of questions and associated answers pending upload
	protected static List<string> surveyQuestions;
	/// <summary>
	/// Kept in step with surveyQuestions: entry i answers question i, and both lists are sent
	/// together as arrays.
	/// </summary>
	protected static List<string> surveyAnswers;
	protected static SurveyStuffAndMailchimp ssmc;

	// Mailchimp connection
	public MailChimpCore mailChimpCore;

	// Pages of feedback form
	public GameObject[] surveyPages;

	// Email entry field, shown on the email page
	public InputField emailAddress;
	public FadeMeInOut bg;

	// Close button for feedback screen
	public FadeMeInOut closeBtn;
		
	// protected variables
	protected GlobalSettings.DelegateVoid updateDelegate;
	/// <summary>
	/// Index into surveyPages; reaching surveyPages.Length means every page is done.
	/// </summary>
	protected int currSurveyPage = -1;
	protected float disableTimer = 1f;

	// Was feedback done?
	public static bool HasGivenFeedback()
	{
		return PlayerPrefs.GetInt("FeedbackDone", 0) != 0;
	}

	// Start Survey Button
	public static void StartGiveFeedback()
	{
		if(ssmc == null)
		{
			return;
		}
		ssmc.YesStartDoFeedback();
	}

	// Sends feedback Data
	protected static void SendBatchFeedback()
	{
		FeedbackFormCacher.TrySendBatchFeedback(surveyQuestions.ToArray(), surveyAnswers.ToArray());
	}

	// Close Button
	public void OnCloseButton()
	{
		CloseAll();
	}

	// Next Button
	public void NextPage()
	{
		GoToSurveyPage(currSurveyPage + 1);
	}

	// Submit feedback for next question
	public void SubmitAnswer(string question, string answer)
	{
		// Creates both lists together if Awake has not run, so they stay the same length.
		if(surveyQuestions == null)
		{
			surveyQuestions = new List<string>();
			surveyAnswers = new List<string>();
		}

		surveyQuestions.Add(question);
		surveyAnswers.Add(answer);
	}

	// Complete feedback via browser
	public void LinkToOnlineSurvey()
	{
		string URL = "https://www.surveymonkey.com/s/Flowy";

		Application.OpenURL(URL);
	}

	// Mailchimp code for mailing list
	public static void SendMailChimp(string emailAddress)
	{
		if(Validate(emailAddress))
		{
			if(ssmc != null)
			{
				ssmc.StartCoroutine(ssmc.Alert("Sit Tight"));
			}
			var myCore = MailChimpCore.Instance();
			myCore.Subscribe(string.Empty, string.Empty, emailAddress,
					(System.Xml.XmlDocument doc) => {

			// On an error reply, the first code element is parsed. Code 214 gets the
			// already-registered reply, and a missing code counts as 0 and falls through to the
			// generic failure.
			if (myCore.isErrored) {
				var codeList = doc != null ? doc.GetElementsByTagName ("code") : null;
				int code = codeList != null && codeList.Count > 0 ? int.Parse(codeList[0].InnerText) : 0;

				switch (code)
				{
					case 214:
						if(ssmc != null)
						{
							ssmc.StartCoroutine(ssmc.Alert("According to our records, you're already registered. Also, You Rock!"));
						}
						break;

					default:

						if(ssmc != null)
						{
							ssmc.StartCoroutine(ssmc.Alert("There was a problem with your submission, try again later."));
						}

						break;
				}
			} else {
				if(ssmc != null)
				{
					ssmc.StartCoroutine(ssmc.Alert("You are awesome (and good looking.) We'll be in touch.", ()=>{}));
				}
			}
			});
		}
		else
		{
			if(ssmc != null)
			{
				ssmc.StartCoroutine(ssmc.Alert("There seems to be a problem with some of the values you entered, " + "did you fill out the whole form?"));
			}
		}
	}

	// Validaton of player submission of email
	protected static bool Validate(string email)
	{
		bool valid = false;
		if(email != null)
		{
			// Only checks that an @ appears after at least one character: "a@b" passes, while "@b"
			// and "ab" fail.
			int foundAt = email.IndexOf("@");
			if(foundAt > 0)
			{
				valid = true;
			}
		}
		return valid;
	}

	// Clears the instance
	void OnDestroy()
	{
		// Clears the static reference only if it still points at this instance, so a newer
		// instance keeps it.
		if(ssmc == this)
		{
			ssmc = null;
		}
	}
	
	// Called when Instantiated, survey suff
	void Awake()
	{
		ssmc = this;
		surveyQuestions = new List<string>();
    	surveyAnswers = new List<string>();
		currSurveyPage = 0;
	}

	// Starts from start
	void Start()
	{
	}

	// Start Button
	public void YesStartDoFeedback()
	{
		gameObject.SetActive(true);
		// Restarts only from page 0; once the survey has moved past it, a further call only
		// reactivates the object.
		if(currSurveyPage == 0)
		{
			if(surveyQuestions != null)
			{
				surveyQuestions.Clear();
			} 
			if(surveyAnswers != null)
			{
				surveyAnswers.Clear();
			}
			LevelSelectController.LockScrolling(true);
			FeedbackFormCacher.TryTestConnection();
			GoToSurveyPage(currSurveyPage);
			transform.parent = null;
			transform.position = Vector3.zero;
			if(closeBtn != null)
			{
				closeBtn.FadeIn();
			}
		}
	}

	// Update gets called per frame to contorl screen
	void Update()
	{
		// delegate control update
		if(updateDelegate != null)
		{
			updateDelegate();
		}

		// close if android back pushed
		if(ExitPrompt.CheckExitTrigger())
		{
			OnCloseButton();
		}
	}

	// Right below, closes the form
	protected void UpdateDisableMe()
	{
		// With disableTimer at 1 and a frame time of about 0.0167 seconds at 60 fps, this runs for
		// about 60 frames before deactivating.
		disableTimer -= Time.deltaTime;
		if(disableTimer > 0f)
		{
			return;
		}
		else
		{
			updateDelegate = null;
			gameObject.SetActive(false);
			// Releases the one-form-at-a-time lock only once the object is hidden.
			FeedbackMenu.wait = false;
		}
	}

	// Closes the form
	protected void CloseAll()
	{
		// Returns early if a close is already in progress, so repeated close requests do not
		// restart the one-second timer.
		if(updateDelegate == UpdateDisableMe)
		{
			return;
		}
		if(surveyPages != null) for(int i = 0; i < surveyPages.Length; i++)
		{
			if(surveyPages[i] != null && surveyPages[i].activeSelf)
			{
				SetChildrenFade(false, surveyPages[i]);
			}
		}

		if(emailAddress != null)
		{
			emailAddress.gameObject.SetActive(false);
		}

		disableTimer = 1f;
		updateDelegate = UpdateDisableMe;

		bg.FadeOut();
		LevelSelectController.LockScrolling(false);
		currSurveyPage = 0;
		if(closeBtn != null)
		{
			closeBtn.FadeOut();
		}
	}

	// Question Pages for survey
	protected void GoToSurveyPage(int page)
	{
		currSurveyPage = page;

		// Pages before the current one fade out, the current one fades in and is reset, and later
		// pages are switched off outright.
		for(int i = 0; i < currSurveyPage; i++)
		{
			if(surveyPages.Length > i)
			{
				SetChildrenFade(false, surveyPages[i]);
			}
		}
		if(surveyPages.Length > currSurveyPage)
		{
			SetChildrenFade(true, surveyPages[currSurveyPage]);
			SurveyEntry entry = surveyPages[currSurveyPage].GetComponent<SurveyEntry>();

			if(entry != null)
			{
				entry.Reset();
			}
		}
		for(int i = currSurveyPage + 1; i < surveyPages.Length; i++)
		{
			surveyPages[i].SetActive(false);
		}

		// The email field is shown only on page 7.
		if(page == 7 && emailAddress != null)
		{
			emailAddress.gameObject.SetActive(true);
		}
		else if(page != 7 && emailAddress != null)
		{
			emailAddress.gameObject.SetActive(false);
		}

		// Example: with 8 pages, NextPage from page 7 gives 8, which shows no page, sends the
		// answers and closes the form.
		if(currSurveyPage >= surveyPages.Length)
		{
			SendBatchFeedback();
			PlayerPrefs.SetInt("FeedbackDone", 1);
			LevelSelectController.DoneFeedback();
			CloseAll();
		}
		else
		{
			bg.FadeIn();
		}
	}

	// Fade Content of "page"
	protected void SetChildrenFade(bool fadeIn, GameObject go)
	{
		if(fadeIn && !go.activeSelf)
		{
			go.SetActive(true);
		}
    	FadeMeInOut[] fades = go.GetComponentsInChildren<FadeMeInOut>(true);
		// Fading out only affects faders that are currently in, using a 0.3 second fade; the
		// button on each fader is interactable only while fading in.
		if(fades != null) for(int i = 0; i < fades.Length; i++)
		{
			if(fadeIn)
			{
				fades[i].FadeIn();
			}
			else if(fades[i].GetIsIn())
			{
				fades[i].FadeOut(0.3f);
			}
			Button button = fades[i].GetComponent<Button>();
			if(button != null)
			{
				button.interactable = fadeIn;
			}
		}
	}

	IEnumerator Alert(string message, GlobalSettings.DelegateVoid cb = null)
	{
		// Waits three seconds, then runs the callback if one was given.
		yield return new WaitForSeconds(3f);
		if(cb != null)
		{
			cb();
		}
	}
}

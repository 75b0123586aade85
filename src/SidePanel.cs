/*
 * Drives a sliding side menu, its sub-panels and an embedded web view that shows the feedback and
 * survey pages. SelectPanel routes a tap to a ScrollPanelBase, to GameStarter or to a page script.
 * ScrollIn and ScrollOut use a ScrollPanelFader when one is present, and otherwise a per-frame
 * lerp kept in updateDelegate, while camUpdate slides the camera and pauses or resumes time.
 * Update also saves today's play time to PlayerPrefs, which Start folds into the session history
 * and OnLoadComplete passes to the page. OnReceivedMessage handles what the page posts back:
 * survey sends, GAD7 totals and reminder bookings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SidePanel : MonoBehaviour
{
    /// <summary>
    /// Slid along x by camUpdate, toward cameraScrollOff while the menu is open and back to 0 when
    /// it closes.
    /// </summary>
    public Transform cameraTrans;
    public ScrollPanelBase[] panels;
   public ScrollPanelBase[] webviewPanels;
    public GameStarter gameStarter;

    /// <summary>
    /// Local x of the panel when hidden (scrollFrom) and when shown (scrollTo); Start places the
    /// panel at scrollFrom.
    /// </summary>
    public float scrollFrom = -1000f;
    public float scrollTo = -200f;
    /// <summary>
    /// Awake sets this to 0 when a ScrollPanelFader is present, so in fader mode the camera ends
    /// where it started.
    /// </summary>
    public float cameraScrollOff = 2f;

    /// <summary>
    /// When present, the fader runs the menu transitions and the updateDelegate lerps are never
    /// set.
    /// </summary>
    protected ScrollPanelFader spfader;

    protected ScrollPanelBase currPanel;

    /// <summary>
    /// SelectPanel ignores taps while this is false; it turns true only when the slide-in lerp
    /// reaches scrollTo, or at once with a fader, and every ScrollOut clears it.
    /// </summary>
    protected bool interactable = false;

    /// <summary>
    /// Fraction of the remaining gap covered per second, and the smallest step in units once that
    /// fraction gets tiny; see UpdateScrollIn.
    /// </summary>
    protected float lerpSpeed = 5f;
    protected float minSpeed = 0.1f;

    /// <summary>
    /// Working copy of the panel's local position, captured by ScrollIn and ScrollOut and then
    /// moved by the lerps.
    /// </summary>
    protected Vector3 currPos;

    protected bool isIn = false;

    /// <summary>
    /// Each delegate is invoked once per frame from Update and clears itself on reaching its
    /// target.
    /// </summary>
    protected GlobalSettings.DelegateVoid updateDelegate;
    protected GlobalSettings.DelegateVoid camUpdate;

    private UniWebView _webView;

   public static string datePatt = @"M/d/yyyy hh:mm:ss tt";

	/// <summary>
	/// The survey lists are rebuilt on each matching message; question and answer at the same index
	/// belong together.
	/// </summary>
	protected static System.Collections.Generic.List<string> surveyQuestions;

	protected static System.Collections.Generic.List<string> surveyAnswers;

   protected static System.Collections.Generic.List<string> gadQuestions;

	protected static System.Collections.Generic.List<string> gadAnswers;

	public SharingController sharing;

	/// <summary>
	/// Sum of the answers of the last gadsurvey message, also sent as the totalscore entry.
	/// </summary>
	public int gadTotal;

   private int firstload = 0;

    protected bool usingWebView;

    /// <summary>
    /// Resets the stored player data and restores timeScale and the pause flag before reloading the
    /// scene, since CameraScrollOff may have left time frozen at 0.
    /// </summary>
    public void RestartTutorial()
    {
		PlayerMetaData.ResetPlayerPref();
		GlobalSettings.bgMoving = false;
		NewNewFirstLoad.runningFirstLoad = true;
        Time.timeScale = 1f;
        GlobalSettings.gamePaused = false;
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Ids 0, 5 and 999 open panels[0], panels[3] and panels[2]; 1 and 2 start a game and close the
    /// menu; 3 and 4 show web view pages. Any other id only scrolls out the open panel.
    /// </summary>
    public void SelectPanel(int id)
    {
        if(!interactable)
            return;

        if(id < 0)
            return;

        if(currPanel != null)
            currPanel.ScrollOut();

        currPanel = null;
            
        switch(id)
        {
            case 0:
                currPanel = panels[0];

                break;
            case 1:
                StartPractice();
                Return();
                break;
            case 2:
                StartGame();
                Return();
                break;
            case 3:
						// The page script runs only when another page or none is loaded.
						// currentWebView is not reset when the view fades out, so reopening the
						// same section shows it as it was left.
						if(currentWebView == "none"|| currentWebView == "feedback"){
							_webView.EvaluatingJavaScript("loadCalmSchool()");
						}
						_webView.fadeIn();
						currentWebView = "calmschool";	
						break;
            case 4:
						if(currentWebView == "none" || currentWebView == "calmschool"){
							_webView.EvaluatingJavaScript("loadFeedbackCentre()");
						}
						_webView.fadeIn();
						currentWebView = "feedback";
						break;
               case 5:
                currPanel = panels[3];
                break;
            case 999:
                currPanel = panels[2];
                
                break;
        }

        // Because currPanel is set here, ScrollOut skips CameraScrollIn, so the camera stays off
        // and time stays paused while the sub-panel is shown.
        if(currPanel != null)
        {
            currPanel.ScrollIn();
            ScrollOut();
        }
    }

    /// <summary>
    /// ScrollOut already calls CameraScrollIn because currPanel is null, so the second call only
    /// sets the same delegate again; time resumes once the camera reaches 0.
    /// </summary>
    public void Return()
    {
        if(currPanel != null)
            currPanel.ScrollOut();

        currPanel = null;

        ScrollOut();
        CameraScrollIn();
    }

    /// <summary>
    /// Opening while a sub-panel is still set leaves currPanel in place, so ScrollIn does not move
    /// the camera; the panel is snapped off and then scrolled out.
    /// </summary>
    public void TogglePanel()
    {
        if(isIn)
        {
            if(currPanel != null)
                currPanel.ScrollOut();

            currPanel = null;
            ScrollOut();
        }
        else
        {
            ScrollIn();
            if(currPanel != null)
            {
                currPanel.ScrollOff();
                currPanel.ScrollOut();
            }
        }
    }

    /// <summary>
    /// With a fader the menu takes input at once; otherwise it waits for UpdateScrollIn to arrive.
    /// The camera slides off, pausing the game, only when no sub-panel is open.
    /// </summary>
    public void ScrollIn()
    {
        isIn = true;
        interactable = false;

        if(spfader != null)
        {
            interactable = true;
            spfader.ScrollIn();
        }
        else
        {
            updateDelegate = UpdateScrollIn;
            currPos = transform.localPosition;
        }

        if(currPanel == null)
            CameraScrollOff();
    }

    public void ScrollOut()
    {
        isIn = false;
        interactable = false;

        if(spfader != null)
        {
            spfader.ScrollOut();
        }
        else
        {
            updateDelegate = UpdateScrollOut;
            currPos = transform.localPosition;
        }

        if(currPanel == null)
            CameraScrollIn();
    }

    /// <summary>
    /// Clears currPanel without scrolling it out, so callers scroll it out first.
    /// </summary>
    public void CameraScrollIn()
    {
        currPanel = null;
        camUpdate = UpdateCameraScrollIn;
    }
    
    public void CameraScrollOff()
    {
        // The pause starts before the camera moves; the lerps use unscaledDeltaTime, so they keep
        // running at timeScale 0.
        GlobalSettings.gamePaused = true;
        Time.timeScale = 0f;
        camUpdate = UpdateCameraScrollOff;
    }

    void Awake()
    {
        spfader = GetComponent<ScrollPanelFader>();

        if(spfader != null)
            cameraScrollOff = 0f;
    }

    // Use this for initialization
    void Start()
    {
		// startedAt is the real-time baseline from which Update measures this scene's play time.
		FeedbackFormCacher.TryTestConnection();
		GAD7SendCacher.TryTestConnection();
        startedAt = Time.realtimeSinceStartup;
        currPos = transform.localPosition;
        currPos.x = scrollFrom;
        transform.localPosition = currPos;
        // The web view is created at runtime and its handlers are attached before Load, so
        // OnLoadComplete also fires for the first load of the bundled page.
        _webView = gameObject.AddComponent<UniWebView>();
        _webView.SetUseWideViewPort(true);
        _webView.OnWebViewShouldClose += OnWebViewShouldClose;
        _webView.OnReceivedMessage += OnReceivedMessage;
        _webView.OnLoadComplete += OnLoadComplete;
        _webView.url = "file:///android_asset/feedback.html";
        _webView.Load();

		// ReminderTime holds the send time of the last booked reminder, in the format written by
		// scheduleReminder; once that time has passed, a new reminder is booked for 7 days ahead.
		var hasNotification = PlayerPrefs.HasKey("ReminderTime");
		if(hasNotification){
            var prefTime = PlayerPrefs.GetString("ReminderTime");
            var nowTime = DateTime.Now.ToUniversalTime();
            var reminderPassed = nowTime > DateTime.Parse(prefTime);
            if(reminderPassed){
                scheduleReminder(7);
            }
		}

		// On a new UTC day the saved total is appended to SessionData as "seconds,date|" and
		// previousGametime stays 0, so counting restarts. On the same day the total carries over
		// into previousGametime.
		var hasSessionTime = PlayerPrefs.HasKey("currentGameTime");
        if(hasSessionTime){
			var fullSessionString = PlayerPrefs.GetString("SessionData", String.Empty);
			var lastSessionDateString = PlayerPrefs.GetString("currentGameDate");
			var lastSessionDate = DateTime.Parse(lastSessionDateString).Date;
            var now = DateTime.UtcNow;
            if(now.Date != lastSessionDate){
                fullSessionString += PlayerPrefs.GetFloat("currentGameTime").ToString() + ","+PlayerPrefs.GetString("currentGameDate")+"|";
                PlayerPrefs.SetString("SessionData", fullSessionString);
            }else{
                previousGametime = PlayerPrefs.GetFloat("currentGameTime");
            }
        }
	}

    // Update is called once per frame
    public float previousGametime = 0;
    /// <summary>
    /// Which page the web view last loaded: "none", "calmschool" or "feedback".
    /// </summary>
    public string currentWebView = "none";
    /// <summary>
    /// Measured in real time, so play time keeps counting while the game is paused.
    /// </summary>
    protected float currentGameTime = -1;
    protected float startedAt;
    void Update()
    {
        if(updateDelegate != null)
            updateDelegate();

        if(camUpdate != null)
            camUpdate();

        // The exit trigger is handled only while the menu or a sub-panel is open; an open
        // sub-panel gets first chance through CheckBackBtn, and when that returns false Return
        // closes everything.
        if(isIn || currPanel != null)
        {
            if(ExitPrompt.CheckExitTrigger())
            {
                if(currPanel == null || !currPanel.CheckBackBtn())
                    Return();
            }
        }
        // previousGametime holds the day's total up to this scene's start (an earlier launch, or
        // this one before a reload), so the time since then is added. For example, 300 saved
        // earlier plus 120 in this scene gives 420.
        currentGameTime = Time.realtimeSinceStartup - startedAt;
        long utcNow = DateTime.UtcNow.ToFileTimeUtc();
        string datePatt = @"M/d/yyyy hh:mm:ss tt";
        // .Date sets the time part to midnight, so only the day changes in the stored string;
        // Start compares just the day.
        var dateString = DateTime.UtcNow.Date.ToString(datePatt);
        PlayerPrefs.SetString("currentGameDate", dateString);
        if(previousGametime > 0){
            PlayerPrefs.SetFloat("currentGameTime", (previousGametime+currentGameTime));
        }else{
            PlayerPrefs.SetFloat("currentGameTime", currentGameTime);
        }
	}

    /// <summary>
    /// Eases in by covering lerpSpeed times dt of the remaining gap each frame. At 60 fps from
    /// -1000 to -200, the first step covers about 0.083 of 800, which is about 67, reaching about
    /// -933. Once a step drops below minSpeed, MoveTowards takes a fixed 0.1 step without
    /// overshoot, so x lands exactly on scrollTo and Approximately ends the slide.
    /// </summary>
    protected void UpdateScrollIn()
    {
        float lerp = Mathf.Lerp(currPos.x, scrollTo, lerpSpeed * Time.unscaledDeltaTime);

        if((Mathf.Abs(lerp - currPos.x)) < minSpeed)
            lerp = Mathf.MoveTowards(currPos.x, scrollTo, minSpeed);

        currPos.x = lerp;
        transform.localPosition = currPos;

        if(Mathf.Approximately(lerp, scrollTo))
        {
            updateDelegate = null;
            // Input opens only after the panel has fully arrived.
            interactable = true;
        }
    }
    protected bool notificationsEnabled = false;

    /// <summary>
    /// Leaves interactable alone, because ScrollOut already cleared it.
    /// </summary>
    protected void UpdateScrollOut()
    {
        float lerp = Mathf.Lerp(currPos.x, scrollFrom, lerpSpeed * Time.unscaledDeltaTime);

        if((Mathf.Abs(lerp - currPos.x)) < minSpeed)
            lerp = Mathf.MoveTowards(currPos.x, scrollFrom, minSpeed);

        currPos.x = lerp;
        transform.localPosition = currPos;

        if(Mathf.Approximately(lerp, scrollFrom))
        {
            updateDelegate = null;
        }
    }

    /// <summary>
    /// Uses the same easing as the panel, toward cameraScrollOff; time was already paused by
    /// CameraScrollOff.
    /// </summary>
    protected void UpdateCameraScrollOff()
    {
        Vector3 lPos = cameraTrans.localPosition;

        float lerp = Mathf.Lerp(lPos.x, cameraScrollOff, lerpSpeed * Time.unscaledDeltaTime);

        if((Mathf.Abs(lerp - lPos.x)) < minSpeed)
            lerp = Mathf.MoveTowards(lPos.x, cameraScrollOff, minSpeed);

        lPos.x = lerp;
        cameraTrans.localPosition = lPos;

        if(Mathf.Approximately(lerp, cameraScrollOff))
        {
            camUpdate = null;
        }
    }
    protected void UpdateCameraScrollIn()
    {
        Vector3 lPos = cameraTrans.localPosition;

        float lerp = Mathf.Lerp(lPos.x, 0, lerpSpeed * Time.unscaledDeltaTime);

        if((Mathf.Abs(lerp - lPos.x)) < minSpeed)
            lerp = Mathf.MoveTowards(lPos.x, 0, minSpeed);

        lPos.x = lerp;
        cameraTrans.localPosition = lPos;
        
        // Time resumes only on arrival, so the game stays paused while the camera slides back.
        if(Mathf.Approximately(lerp, 0))
        {
            camUpdate = null;
            GlobalSettings.gamePaused = false;
            Time.timeScale = 1f;
        }
    }

    protected float wvTimer;
    protected GlobalSettings.DelegateVoid wvUpdateDelegate;

    protected bool showingWV = false;

    /// <summary>
    /// Counts wvTimer down in real time, shows the web view once when 2 seconds or less remain, and
    /// at 0 clears its delegate and scrolls out the sub-panel.
    /// </summary>
    protected void UpdateWebviewShowTime()
    {
        wvTimer -= Time.unscaledDeltaTime;

        if(!showingWV && wvTimer <= 2)
        {
            showingWV = true;

            if(_webView != null)
                _webView.Show();
        }

        if(wvTimer <= 0)
        {
            wvUpdateDelegate = null;

            if(currPanel != null)
                currPanel.ScrollOut();
        }
    }

    protected void StartPractice()
    {
        // With no GameStarter nothing starts, but SelectPanel still calls Return afterwards.
        if(gameStarter == null)
            return;

        gameStarter.StartPractice();
    }

    protected void StartGame()
    {
        if(gameStarter == null)
            return;

        gameStarter.StartRealGame();
    }
    #region Webview 
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        // Returning false keeps the view from closing; it only fades, so the loaded page stays
        // available for the next fade-in.
        if (webView == _webView)
        {
            _webView.fadeOut();
        }
        return false;
    }

    /// <summary>
    /// On success, stored state is pushed into the page by script: GAD7 history, play sessions,
    /// whether the expander is hidden, and the notification toggle. A failed load is only logged.
    /// </summary>
    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        firstload++;
        if (success) {
            var hasPrevs = PlayerPrefs.HasKey("AllPrevGad7");
            if (hasPrevs) {
                var prevsString = GAD7Questionairre.GetAllPrevGad7Data();
                webView.EvaluatingJavaScript("loadGadString('" + prevsString + "')");
            }

            var hasSession = PlayerPrefs.HasKey("SessionData");
            if (hasSession) {
                // The page also gets today's running entry: with SessionData "300,d1|" and 120
                // seconds today, it receives "300,d1|120,d2|".
                var sessionString = PlayerPrefs.GetString("SessionData") + PlayerPrefs.GetFloat("currentGameTime").ToString() + ","+PlayerPrefs.GetString("currentGameDate")+"|";
                webView.EvaluatingJavaScript("loadSessionString('" + sessionString + "')");
            } else {
                var sessionString = PlayerPrefs.GetFloat("currentGameTime").ToString() + ","+PlayerPrefs.GetString("currentGameDate")+"|";
                webView.EvaluatingJavaScript("loadSessionString('" + sessionString + "')");
            }
            var expanderHidden = PlayerPrefs.HasKey("SlideUpHidden");
            if (expanderHidden) {
                _webView.EvaluatingJavaScript("hideGotIt()");
            }
            var notificationsAlreadyOn = PlayerPrefs.HasKey("Notifications");
			if (notificationsAlreadyOn) {
				// toggleState flips the page's switch to match the saved on state.
				_webView.EvaluatingJavaScript("toggleState()");
				notificationsEnabled = true;
			}
            var loadedFromNote = PlayerPrefs.HasKey("LoadedFromNotification");
            if (loadedFromNote) {
            }
           
        }
        else
        {Debug.Log("Something wrong in webview loading: " + errorMessage);

        }
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            
            // Each argument key is a question and its value the answer, both URL-unescaped; the
            // pairs go to FeedbackFormCacher and the page navigates back.
            if (message.path.Equals("feedbacksurvey"))
            {
                surveyQuestions = new List<string>();
                surveyAnswers = new List<string>();
                var feedbackProperties = new Dictionary<string, string>();
                foreach (var arg in message.args)
                {
                    feedbackProperties.Add(WWW.UnEscapeURL(arg.Key), WWW.UnEscapeURL(arg.Value));
                    surveyQuestions.Add(WWW.UnEscapeURL(arg.Key));
					surveyAnswers.Add(WWW.UnEscapeURL(arg.Value));
                }
                FeedbackFormCacher.TrySendBatchFeedback(surveyQuestions.ToArray(), surveyAnswers.ToArray());
				
				webView.EvaluatingJavaScript("window.history.back()");



            }
            else if (message.path.Equals("gadsurvey"))
            {
                // Every answer goes through Convert.ToInt32, so a value that is not an integer
                // throws a FormatException here, before anything is saved or sent.
                gadQuestions = new List<string>();
                gadAnswers = new List<string>();
				// Answers 1, 2, 0 and 3 give a total of 6, which is saved and drawn on the page's
				// graph.
				gadTotal = 0;
                var feedbackProperties = new Dictionary<string, string>();
				Debug.Log(message.args.ToString());
                foreach(var arg in message.args){
                    feedbackProperties.Add(WWW.UnEscapeURL(arg.Key), WWW.UnEscapeURL(arg.Value));
                    gadQuestions.Add(WWW.UnEscapeURL(arg.Key));
					gadAnswers.Add(WWW.UnEscapeURL(arg.Value));
					gadTotal += Convert.ToInt32(WWW.UnEscapeURL(arg.Value));
                }
                GAD7Questionairre.SaveGad7Data(gadTotal);
			 var datePatt = @"M/d/yyyy hh:mm:ss tt";
			// A full UTC timestamp, unlike the date-only string Update writes.
			var dateString = DateTime.UtcNow.ToString(datePatt);

			webView.EvaluatingJavaScript("addtoGad('"+dateString+"',"+gadTotal+")");
			webView.EvaluatingJavaScript("buildgadGraph()");
				
			webView.EvaluatingJavaScript("window.history.back()");
				// totalscore and user_id are appended to the lists only for the batch sent below.
				gadQuestions.Add("totalscore");
				gadAnswers.Add(gadTotal.ToString());
				gadQuestions.Add("user_id");
						gadAnswers.Add(PlayerMetaData.GetUserID());
				GAD7SendCacher.TrySendBatchFeedback(gadQuestions.ToArray(), gadAnswers.ToArray());
				// Completing a survey while notifications are on books a new reminder for 7 days
				// ahead.
				var hasNotification = PlayerPrefs.HasKey("Notifications");
						if(hasNotification){
							scheduleReminder(7);
						}

				
            }
			else if(message.path.Equals("share")){


                SharingController.S_OnTryShare();
            }
			else if(message.path.Equals("emaillist"))
			{
				webView.EvaluatingJavaScript("swapThanksEmail()");
				SurveyStuffAndMailchimp.SendMailChimp(message.args["email"]);
            }else if(message.path.Equals("close"))
            {
                // Fades the view without resetting currentWebView.
                webView.EvaluatingJavaScript("window.history.back()");
                _webView.fadeOut();
            }else if(message.path.Equals("closeexpander")){
                webView.EvaluatingJavaScript("doSlideUp()");
                    // Saved so that OnLoadComplete hides the expander on later loads.
                    PlayerPrefs.SetInt("SlideUpHidden", 1);
                    PlayerPrefs.Save();
            }else if(message.path.Equals("togglenotifications")){
			   // Turning off deletes the booked notification by id and clears ReminderID and
			   // ReminderTime, so Start books no new one. Turning on books a reminder from the
			   // date of the last GAD7 record.
			   var hasNotification = PlayerPrefs.HasKey("Notifications");
				if (hasNotification) {
					PlayerPrefs.DeleteKey("Notifications");
					SendAnalyticsViewOnStart.DeleteNotificationInGame(PlayerPrefs.GetString("ReminderID"));
                    PlayerPrefs.DeleteKey("ReminderID");
                    PlayerPrefs.DeleteKey("ReminderTime");
                    notificationsEnabled = false;
						Debug.Log("Notifications Disabled");
						SendAnalyticsViewOnStart.SendEvent("In-Game", "Notifications", "Disabled", false);
				} else {
					PlayerPrefs.SetInt("Notifications", 1);
					notificationsEnabled = true;
				Debug.Log("Notifications Enabled");
						SendAnalyticsViewOnStart.SendEvent("In-Game", "Notifications", "Enabled", false);
			
					var hasGad = PlayerPrefs.HasKey("AllPrevGad7");
						if(hasGad){
							var prevsString = PlayerPrefs.GetString("AllPrevGad7");
							var records = prevsString.Split('|');
							// Records end with '|', so the last element after Split is empty and
							// Length-2 holds the newest record; its second field begins with the
							// M/d/yyyy date.
							var lastRecordFields = records[records.Length-2].Split(',');
                            var dateFromLast = (lastRecordFields[1].Trim().Split(' '))[0];
                            Debug.Log("Date to parse is "+dateFromLast);
                            var parsed = DateTime.ParseExact(dateFromLast, "M'/'d'/'yyyy", null);
                           var current = DateTime.Now.ToUniversalTime();
                           var diff = (current - parsed).Days;
                           Debug.Log(diff);
                           // Aims for 7 days after the last survey: 3 days ago gives a reminder in
                           // 4 days. At 7 days or more, daysLeft is 0 or less and nothing is
                           // booked; above 7 only when that date lies ahead of now.
                           var daysLeft = (7-diff);
                            Debug.Log("Difference is "+daysLeft);
                            if(daysLeft <= 14 && daysLeft > 0){
                                Debug.Log("We should schedule it for "+daysLeft+" days time");
                                scheduleReminder(daysLeft);
							}else{
								Debug.Log("Difference is too great");
							}
						}
				}
				// The page's switch is flipped in both branches to match the new state.
				_webView.EvaluatingJavaScript("toggleState()");
            }

        }
		/// <summary>
		/// Books a single OneSignal push daysFromNow days after now (UTC) and records its id and send
		/// time; ReminderTime is read back in Start to renew it.
		/// </summary>
		protected void scheduleReminder(int daysFromNow){
			// A null push token leaves the reminder unbooked.
			OneSignal.GetIdsAvailable((string userId, string pushToken) =>{
				if (pushToken != null)
				{
					Debug.Log("UserID is " +  userId);

					var player_id = userId;

					var notification = new Dictionary<string, object>();
					notification["contents"] = new Dictionary<string, string>() { { "en", "Fill in your wellbeing survey in the Calm School?" } };
					notification["include_player_ids"] = new List<string>() { player_id };
				
				DateTime webCurrent = System.DateTime.Now.ToUniversalTime();

				// The "U" format gives a full universal date and time; the same string goes into
				// ReminderTime for Start to parse.
				var time = webCurrent.AddDays(daysFromNow).ToString("U"); 
					notification["send_after"] = time;

					OneSignal.PostNotification(notification, (responseSuccess) => {
						// The id and time are stored only on success, so a failed post leaves the
						// earlier values in place.
						PlayerPrefs.SetString("ReminderID", responseSuccess["id"].ToString());
						PlayerPrefs.SetString("ReminderTime", time);
						Debug.Log("SetString ID to " + PlayerPrefs.GetString("ReminderID"));
						Debug.Log("Notification posted successful! Delayed by about 30 secounds to give you time to press the home button to see a notification vs an in-app alert.\n" + OneSignalPush.MiniJSON.Json.Serialize(responseSuccess));
					}, (responseFailure) => {
						Debug.Log("Notification failed to post:\n" + OneSignalPush.MiniJSON.Json.Serialize(responseFailure));
					});
				} else {
					Debug.Log("ERROR: Device is not registered.");
				}
			});
		}
	#endregion
}

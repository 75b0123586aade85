/*
 * Runs an in-game questionnaire and shows a mood based on its score. The player starts it, pages
 * are shown one at a time, and each answer is added to static lists; the first
 * gad7ScoringQuestions answers are also summed into currScore. NextPhase drives the flow: phase 0
 * shows the survey pages, and running past the last page sends the answers to GAD7SendCacher and
 * enters phase 1, which shows the mood. Later taps move on to phases 2 and 3. The score, a history
 * string and a time stamp are kept in PlayerPrefs, and CheckCanStart uses the stamp to block a new
 * run for 14 days. Per-frame work goes through the swappable updateDelegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Note this is seperate to the mailing list, just going to reuse script
/// as sending the feedback to database is the same
/// </summary>
public class GAD7Questionairre : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key for the latest score; phase 1 uses whether it exists to tell a first run
	/// from a repeat run.
	/// </summary>
	protected const string gad7PreStr = "PrevGAD7";
    /// <summary>
    /// PlayerPrefs key for the growing history string that SaveGad7Data appends to.
    /// </summary>
    protected const string gad7AllPreStr = "AllPrevGad7";

    /// <summary>
    /// These lists are static, so answers collect across instances until Start or OnCloseButton
    /// replaces them.
    /// SubmitAnswer recreates them if they are null.
    /// </summary>
    protected static List<string> surveyQuestions = null;
    /// <summary>
    /// Both lists stay index-aligned, one answer per question, because GAD7SendCacher pairs them by
    /// index.
    /// </summary>
    protected static List<string> surveyAnswers = null;
	/// <summary>
	/// The live instance, set in Awake and cleared in OnDestroy only if it is still this one, so
	/// the static StartGiveFeedback can reach it.
	/// </summary>
	protected static GAD7Questionairre gad7 = null;

    public DialogBubbleController dialogBubble;

    public Animator claude;
    public Sprite[] claudeMoods;
    public GameObject rainFX;
    public GameObject sunFX;
    public FadeMeInOut startButtonFMIO;

	[Tooltip("The number of scoring questions in the survey")]
	public int gad7ScoringQuestions = 7;

	//pages with the data for the 8 questions
	public GameObject[] surveyPages;

	public InputField emailAddress;

	public FadeMeInOut bg;
	public FadeMeInOut closeBtn;

	/// <summary>
	/// Stays -1 until Start sets it to 0, and YesStartDoFeedback starts only at page 0; a value
	/// equal to surveyPages.Length means every page is done.
	/// </summary>
	protected int currSurveyPage = -1;
	protected float disableTimer = 1f;
    /// <summary>
    /// Starts at -1 so the first NextPhase call gives phase 0.
    /// </summary>
    protected int currPhase = -1;
	/// <summary>
	/// Holds UpdateLoopDialog, UpdateLoopComeBackDialog, UpdateDisableMe or null; Update calls
	/// whichever one is set.
	/// </summary>
	protected GlobalSettings.DelegateVoid updateDelegate;

	protected bool canTap = false;
	protected bool started = false;

	protected int currScore = 0;

    /// <summary>
    /// Cleared by CheckCanStart inside the 14-day wait and by SaveScoreToSystem after a result is
    /// stored.
    /// </summary>
    protected bool canStart = true;
    /// <summary>
    /// Read from the bubble in Start so both dialog loops can switch back to it.
    /// </summary>
    protected string startDialog;
    /// <summary>
    /// Seconds until the next dialog swap; the first swap comes after 2 seconds, each later one
    /// after 5.
    /// </summary>
    protected float dialogLoopTimer = 2f;
    protected int dialogLoopPhase = 0;

    public static void SaveGad7Data(int score)
    {
        //get existing 
        string prev = PlayerPrefs.GetString(gad7AllPreStr, string.Empty);
        string dateStr = "M/d/yyyy hh:mm:ss tt"; // Can be any valid format string.
        string time = System.DateTime.UtcNow.ToString(dateStr);
        // Each record is appended as score, comma, UTC time, then a bar, so a score of 8 adds
        // "8,<time>|" to the string already stored.
        prev += score + "," + time + "|";

        PlayerPrefs.SetString(gad7AllPreStr, prev);
    }

    public static string GetAllPrevGad7Data()
    {
        //get existing 
        return PlayerPrefs.GetString(gad7AllPreStr, string.Empty);
    }

	/// <summary>
	/// Is called by the tutorial event start assessment
	/// </summary>
	public static void StartGiveFeedback()
	{
		// Does nothing when no instance is awake.
		if (gad7 == null)
		{
			return;
		}

		gad7.YesStartDoFeedback();
	}

	protected static void SendBatchFeedback()
	{
		// Both lists must be non-null here; Start, OnCloseButton and SubmitAnswer are what create
		// them.
		GAD7SendCacher.TrySendBatchFeedback(surveyQuestions.ToArray(), surveyAnswers.ToArray());
	}

	public void OnCloseButton()
	{
		//close them all
		CloseQuestions();
		CloseAll();
		started = false;
		// Rewinds to page 0, with no answers or score, so that YesStartDoFeedback will accept a
		// fresh restart.
		currSurveyPage = 0;
		surveyQuestions = new List<string>();
		surveyAnswers = new List<string>();
		currScore = 0;
        currPhase = -1;
        if (startButtonFMIO != null)
        {
            startButtonFMIO.FadeIn(0.5f);
        }
	}

    public void OnTap()
	{
		// canTap is true only while results are showing in phases 1 and 2, so taps during the
		// survey pages are ignored.
		if (!canTap)
		{
			return;
		}

        NextPhase();
	}

	public void NextPage()
	{
		// Stepping past the last page makes GoToSurveyPage submit the results.
		GoToSurveyPage(currSurveyPage + 1);
	}

	public void SubmitAnswer(string question, string answer)
	{
		if(surveyQuestions == null)
		{
			surveyQuestions = new List<string>();
			surveyAnswers = new List<string>();
		}

		surveyQuestions.Add(question);
		surveyAnswers.Add(answer);

		//count score as contribution to score
		if(surveyAnswers.Count <= gad7ScoringQuestions)
		{
			int addScore = 0; 
			
			// A non-numeric answer leaves addScore at 0, so it adds nothing to the score.
			int.TryParse(answer, out addScore);

			currScore += addScore;
		}
	}


    public void LinkToOnlineSurvey()
    {
        string url = "https://www.surveymonkey.com/s/Flowy";
        Application.OpenURL(url);
    }


	void OnDestroy()
	{
		if(gad7 == this)
		{
			gad7 = null;
		}
	}

	void Awake()
	{
		gad7 = this;
	}

	// Use this for initialization
	void Start()
	{
		// The lists are static, so a new instance clears anything left over from an earlier one.
		surveyQuestions = new List<string>();
		surveyAnswers = new List<string>();
		currSurveyPage = 0;
        dialogBubble.ShowText("How are you feeling today?");

		PlayerTouchController.GetPTC().AddPressDelegate(OnTap);
        // CheckCanStart runs first and may change the bubble through SetClaudeMood, so startDialog
        // records whatever the bubble holds after that check.
        CheckCanStart();
        startDialog = dialogBubble.text.text;
        if (canStart)
        {
            // Inside the 14-day wait CheckCanStart has already set UpdateLoopComeBackDialog, and
            // this branch leaves it in place.
            updateDelegate = UpdateLoopDialog;
        }
	}

	protected void YesStartDoFeedback()
	{
        // Refuses to start while a run is active, during the 14-day wait, or when the page is
        // anything other than 0.
        if (currSurveyPage != 0 || started || !canStart)
        {
            return;
        }
		gameObject.SetActive(true);

		started = true;

		LevelSelectController.LockScrolling(true);

		GAD7SendCacher.TryTestConnection();

		// Moves the object to the scene root, so deactivating its old parent no longer hides it.
		transform.parent = null;

		// Takes the phase from -1 to 0, which shows page currSurveyPage.
		NextPhase();

		if(startButtonFMIO != null)
		{
			startButtonFMIO.FadeOut(0.5f);
		}

		if(closeBtn != null)
		{
			closeBtn.FadeIn(0.5f);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (updateDelegate != null)
		{
			updateDelegate();
		}

		if (started)
		{
			// The exit trigger during a run has the same effect as the close button.
			if (ExitPrompt.CheckExitTrigger())
			{
				OnCloseButton();
			}
		}
	}



	/// <summary>
	/// Waits out disableTimer so the fade-outs can finish. After that it either returns to the
	/// start dialog loop after a close, or, once the results show or a score has been saved,
	/// deactivates the object.
	/// </summary>
	protected void UpdateDisableMe()
	{
		disableTimer -= Time.deltaTime;
		if (disableTimer > 0)
		{
			return;
		}

		updateDelegate = null;

        // A phase below 1 means the run was closed before the results (OnCloseButton sets -1), so
        // the start prompt comes back. After results, or once canStart is false, the object is
        // deactivated.
        if (canStart && currPhase < 1)     {

            if(surveyPages != null)
            {
                foreach(GameObject go in surveyPages)
                {
                    if(go != null && go.activeSelf)
                    {
                        go.SetActive(false);
                    }
                }
            }

            dialogBubble.ShowText(this.startDialog);
            updateDelegate = UpdateLoopDialog;
        }
        else     {
		    gameObject.SetActive(false);
        }
	}

	protected void CloseQuestions()
	{
		//hide all pages by fading out buttons on each page
        if(surveyPages != null)
        {
		    foreach (GameObject go in surveyPages)
		    {
			    if (go != null && go.activeSelf)
			    {
				    SetChildrenFade(false, go);
			    }
		    }
        }

		// Starts the one-second delayed disable. OnCloseButton changes currPhase after this call,
		// and UpdateDisableMe reads it only once the wait is over.
		disableTimer = 1f;
        updateDelegate = UpdateDisableMe;

		bg.FadeOut(0.5f);
		closeBtn.FadeOut(0.5f);
		started = false;
	}

	protected void CloseAll()
	{
		LevelSelectController.LockScrolling(false);
	}

	protected void DoSendData()
	{
		SendBatchFeedback();

        //tell the system that we did this and let it know
        PlayerPrefs.SetInt("GAD7Done", 1);
	}

	protected void GoToSurveyPage(int page)
	{
		currSurveyPage = page;

		//close previous pages
		for (int i = 0; i < currSurveyPage; i++)
		{
			if(surveyPages.Length > i)
			{
				SetChildrenFade(false, surveyPages[i]);
			}
		}

		//fade in the next page
		if(surveyPages.Length > currSurveyPage)
		{
			SetChildrenFade(true, surveyPages[currSurveyPage]);
			SurveyEntry entry = surveyPages[currSurveyPage].GetComponent<SurveyEntry>();
			if(entry != null)
			{
				entry.Reset();
			}
		}

        // Pages after the current one are switched off at once rather than faded.
        for (int i = currSurveyPage + 1; i < surveyPages.Length; i++)
        {
            surveyPages[i].SetActive(false);
        }

		//check any pages remaining, else submit the results
		if(currSurveyPage >= surveyPages.Length)
		{
			SubmitAnswer("totalscore", currScore.ToString());
			SubmitAnswer("user_id", PlayerMetaData.GetUserID());
			DoEndResults();		
		}
		else
		{
			bg.FadeIn(0.5f);
		}
	}

	protected void SetChildrenFade(bool fadeIn, GameObject go)
	{
		if(fadeIn)
		{
			if(!go.activeSelf)
			{
				go.SetActive(true);
			}
		}

		// The true argument also collects inactive children, so hidden elements fade in as well.
		FadeMeInOut[] fades = go.GetComponentsInChildren<FadeMeInOut>(true);
		Button button;
		foreach (FadeMeInOut fade in fades)
		{
			if(fadeIn)
			{
				fade.FadeIn(0.5f);
			}
			else if(fade.GetIsIn())
			{
				// Only elements that are currently shown are faded out.
				fade.FadeOut(0.3f);
			}

			button = fade.GetComponent<Button>();
			if(button != null)
			{
				// Buttons can be pressed only on the page that is fading in.
				button.interactable = fadeIn;
			}
		}
	}
#pragma warning disable 168
	/// <summary>
	/// Waits 3 seconds, then invokes cb if one was given.
	/// </summary>
	IEnumerator Alert(string message, GlobalSettings.DelegateVoid cb)
	{
        yield return new WaitForSeconds(3f);
        if (cb != null)
        {
            cb();
        }
    }
#pragma warning restore 168

	protected void DoEndResults()
	{
		// The data goes out before NextPhase moves to the results phase.
		DoSendData();

        NextPhase();
	}

    /// <summary>
    /// Each call advances currPhase by one. YesStartDoFeedback reaches 0, DoEndResults reaches 1,
    /// and taps through OnTap reach 2 and 3.
    /// </summary>
    protected void NextPhase()
    {
        currPhase++;

        switch(currPhase)
        {
            case 0:

                //start survey page on the dialog phase
                updateDelegate = null;

                //turn off fx
                if (sunFX != null)
                {
                    sunFX.SetActive(false);
                }

                if (rainFX != null)
                {
                    rainFX.SetActive(false);
                }

                //hide dialog
                dialogBubble.FadeOut(0.2f);

                //can't tap on anything
                canTap = false;
                GoToSurveyPage(currSurveyPage);

                break;

            case 1:

                //hide everything
                CloseQuestions();

                //choose the mood and adjust accordingly
                if (currScore < 5)
                {
                    SetClaudeMood(0);
                }
                else if (currScore < 11)
                {
                    SetClaudeMood(1);
                }
                else if (currScore < 16)
                {
                    SetClaudeMood(2);
                }
                else
                {
                    SetClaudeMood(3);
                }
                canTap = true;
                //do results
                if (!PlayerPrefs.HasKey(gad7PreStr))
                {
                    PlayerPrefs.SetInt(gad7PreStr, currScore);
                    SaveGad7Data(currScore);
					//close the system
					CloseAll();
					canTap = false;
                    SaveScoreToSystem();
                }

                break;
            case 2:

                //get prev score
                int prevScore = PlayerPrefs.GetInt(gad7PreStr, 99);
                canTap = true;
                // An equal score also gets the improving message.
                if (prevScore < currScore)
                {
                    this.dialogBubble.ShowText("Don't worry, it will get better!");

                }
                else
                {
                    this.dialogBubble.ShowText("You're improving!\nWell done!");

                }

                SaveGad7Data(currScore);
                SaveScoreToSystem();
                
                break;
            case 3:

                canTap = false;
                CloseAll();

                break;
        }
    }

    /// <summary>
    /// Maps results 0–3 to a message and a sprite: 0 uses claudeMoods[3], 1 uses [0], 2 uses [1]
    /// and 3 uses [2], so the array needs at least four entries. Disabling the claude Animator
    /// keeps it from replacing the sprite.
    /// </summary>
    protected void SetClaudeMood(int result)
    {

        switch(result)
        {
            case 0:
                dialogBubble.ShowText("You're feeling great!");
                claude.enabled = false;
                claude.GetComponent<SpriteRenderer>().sprite = claudeMoods[3];
                

                //turn on fx
                if (sunFX != null)
                {
                    sunFX.SetActive(true);
                }
                break;
            case 1:
                dialogBubble.ShowText("You're feeling good.");
                claude.enabled = false;
                claude.GetComponent<SpriteRenderer>().sprite = claudeMoods[0];
                break;
            case 2:
                dialogBubble.ShowText("You seem tense.");
                claude.enabled = false;
                claude.GetComponent<SpriteRenderer>().sprite = claudeMoods[1];


                break;
            case 3:
                dialogBubble.ShowText("You seem anxious.");
                claude.enabled = false;
                claude.GetComponent<SpriteRenderer>().sprite = claudeMoods[2];


                //turn on fx
                if (rainFX != null)
                {
                    rainFX.SetActive(true);
                }
                break;
        }

    }

    protected void SaveScoreToSystem()
    {
        PlayerPrefs.SetInt(gad7PreStr, currScore);
        // Stored as file time, counted in 100-nanosecond ticks, and as a string because
        // PlayerPrefs integers are only 32-bit.
        long localTime = System.DateTime.UtcNow.ToFileTimeUtc();
        PlayerPrefs.SetString("PrevGad7Time", localTime.ToString());
        canStart = false;
    }

    protected void CheckCanStart()
    {
        // With no stored stamp, canStart keeps its value, which defaults to true.
        if (PlayerPrefs.HasKey("PrevGad7Time"))
        {
            long oldtime = 0;
            
            long.TryParse(PlayerPrefs.GetString("PrevGad7Time", "0"), out oldtime);
            // A stamp that fails to parse, or is zero, is treated as no record.
            if(oldtime == 0)
            {
                return;
            }
            System.DateTime oldDate = System.DateTime.FromFileTimeUtc(oldtime);

            System.TimeSpan diff = System.DateTime.UtcNow.Subtract(oldDate);
            Debug.Log("Days since " + diff.TotalDays);

            //can only do this thing every 14 days
            if (diff.Days < 14)
            {
                canStart = false;

                updateDelegate = UpdateLoopComeBackDialog;
                if (PlayerPrefs.HasKey(gad7PreStr))
                {

                    int prevResult = PlayerPrefs.GetInt(gad7PreStr);
                    //choose the mood and adjust accordingly
                    if (prevResult < 5)
                    {
                        SetClaudeMood(0);
                    }
                    else if (prevResult < 11)
                    {
                        SetClaudeMood(1);
                    }
                    else if (prevResult < 16)
                    {
                        SetClaudeMood(2);
                    }
                    else
                    {
                        SetClaudeMood(3);
                    }
                }
                
                // startButtonFMIO is used without a null check here, unlike in other methods.
                startButtonFMIO.FadeOut(0.5f);
            }
            else
            {
                canStart = true;
            }
        }
    }


    /// <summary>
    /// Every 5 seconds, switches the bubble between the question prompt and startDialog.
    /// </summary>
    protected void UpdateLoopDialog()
    {
        dialogLoopTimer -= Time.deltaTime;
        if(dialogLoopTimer > 0)
        {
            return;
        }

        switch(dialogLoopPhase)
        {
            case 0:
            dialogLoopPhase++;
            this.dialogBubble.ShowText("Here's 8 quick questions about yourself to track your progress");

            break;
            case 1:
            dialogLoopPhase = 0;
            this.dialogBubble.ShowText(startDialog);

            break;
        }

        // Adding to the timer keeps the overshoot: a timer at -0.02 becomes 4.98.
        dialogLoopTimer += 5;
    }

    /// <summary>
    /// Works like UpdateLoopDialog, but the alternate line tells the player to come back later.
    /// </summary>
    protected void UpdateLoopComeBackDialog()
    {
        dialogLoopTimer -= Time.deltaTime;
        if (dialogLoopTimer > 0)
        {
            return;
        }

        switch (dialogLoopPhase)
        {
            case 0:
                dialogLoopPhase++;
                this.dialogBubble.ShowText("Come back in 2 weeks to try again!");

                break;
            case 1:
                dialogLoopPhase = 0;
                this.dialogBubble.ShowText(startDialog);

                break;
        }

        dialogLoopTimer += 5;
    }
}

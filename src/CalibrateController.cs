/*
 * Runs the breath-calibration scene. After the enter animation it starts either the tutorial or
 * calibration, and touch presses and releases then move play through start, rise, hold, drop and
 * low-hold callbacks. Those callbacks are stored in per-state delegate arrays inherited from
 * BreathController. Each accepted press adds to a running total, and the average press becomes the
 * calibrated time in BreathingCalculator. Rounds 1 and 2 show guiding prompts and a throbber,
 * while later rounds run the indicator rise and windpipe triggers. When the start phase counts
 * past three rounds, input stops, a confirm UI appears and UpdateEnded leads to the next scene.
 */
using UnityEngine;

public class CalibrateController : BreathController
{
    public enum MODE
    {
        READY,
        TUTORIAL,
        CALIBRATE
    }

    /// <summary>
    /// Set to TUTORIAL or CALIBRATE by AnimEventDoneEnter and StartCalibrate.
    /// </summary>
    protected MODE currMode;

    public PlayerController breathIndicator;
    public PlayerTouchController touchController;
    public GUIText guiText;

    public bool canInteract;

    // Animation
    public FadeMeInOut playerBI;
    public FadeMeInOut eyes;
    public VariableFrameAnim[] pips;
    public VariableFrameAnim lungs;
    public AnimatorTriggerer windpipe;
    public AnimatorTriggerer windpipeEx;
    public AnimatorTriggerer inhaleBreath;
    public AnimatorTriggerer exhaleBreath;
    public FadeMeInOut lightning;
    public FadeMeInOut bodyPattern;
    public FadeMeInOut ribs;

    public GameObject endFadeouts;

    public TutorialBController tutorialController;
    public FadeMeInOut[] perfectFeedback;

    public CalibratePopupsController caliPopupController;

    public CalibrateConfirmUI calibrateConfirmUI;

    public RotaterController throbber;
    public FadeMeInOut throbberMid;
    public FloatySprite breatheIn;
    public FloatySprite releaseWhenComfortable;

    public Vector3 calibrateBIPos;
    public Vector3 tutorialBIPos;

    /// <summary>
    /// Round counter shared with CalibratePopupsController through GetTimesCalibrated. OnStartPhase
    /// raises it, and OnRelease lowers it again after a rejected press so the retried round keeps
    /// its number.
    /// </summary>
    protected int timesCalibrated;
    protected float totalCalibratedTime;
    /// <summary>
    /// True while the inhale breath and windpipe animations are running, so that exactly one of the
    /// rise, hold, release or RiseEndAnim paths stops them.
    /// </summary>
    protected bool animFlag;
    /// <summary>
    /// Countdown used by UpdateEnded after the final round. OnStartPhase sets it to 1.
    /// </summary>
    protected float animTimer;

    /// <summary>
    /// Static, so its value survives scene loads. AnimEventDoneEnter sets it back to true after a
    /// tutorial, so later entries go straight to calibration unless something clears it.
    /// </summary>
    public static bool skipTutorial = true;


    public int GetTimesCalibrated()
    {
        return timesCalibrated;
    }


    // Anim Events
	public void AnimEventOnEnterFadeOut()
    {
        float speed = 1f;
        lungs.GetComponent<FadeMeInOut>().FadeOut(speed);
        FadeMeInOut[] faders = lungs.GetComponentsInChildren<FadeMeInOut>();
        foreach (FadeMeInOut fader in faders)
        {
            fader.FadeOut(speed);
        }
        lightning.FadeOut(speed);
        bodyPattern.FadeOut(speed);
        ribs.FadeOut(speed);
    }

    public void AnimEventDoneEnter()
    {
        // A first-time player, or a cleared skipTutorial flag, gets the tutorial with the
        // indicator moved to its tutorial position. Anyone else starts calibrating at once.
        if (PlayerMetaData.IsFirstTime() || !skipTutorial)
        {
            tutorialController.StartTutorial();
            currMode = MODE.TUTORIAL;
            breathIndicator.transform.position = tutorialBIPos;
            skipTutorial = true;
        }
        else
        {
            StartCalibrate();
        }
    }

    public void OnStartPress()
    {
        // A press only counts in the scene's interactive window and when the base class says the
        // press state is valid. It then switches the update to UpdateRise.
        if (canInteract && ValidPressState())
        {
            updateDelegate = press2Delegate;
        }
    }

    public void OnRelease()
    {
        // A release shorter than GlobalSettings.validPressTime is rejected. The round is rolled
        // back instead of going on to the hold phase.
        if (!canInteract || !ValidPanState()) return;

        if (ValidReleaseInput())
        {
            updateDelegate = release2Delegate;
        }
        else
        {
            // For a rejected release, play returns to the start update, and the indicator, lungs
            // and inhale animations are reset to their pre-press look.
            updateDelegate = UpdateStart;

			breathIndicator.ResetAnim();
            if (playerBI != null) playerBI.Reset();
            if (lungs != null)
            {
                lungs.Stop();
                lungs.GoToFrame(0);
            }
            if (animFlag)
            {
                animFlag = false;
                if (inhaleBreath != null) inhaleBreath.BoolPlayFalse();
                if (windpipe != null)
                {
                    if(timesCalibrated > 2) windpipe.TriggerEnd();
                }
            }
            gameState = GameStates.READY;
            if (timesCalibrated < 3)
            {
                breatheIn.Still();
                breatheIn.FadeOut(0f);
                FadeMeInOut[] elements = throbber.GetComponentsInChildren<FadeMeInOut>();
                foreach (FadeMeInOut element in elements)
                {
                    element.FadeOut(0.5f);
                }
            }
            // This undoes the increment the start phase made, so the next start phase gives the
            // same round number. For example, round 2 drops back to 1 here and becomes 2 again.
            timesCalibrated--;
        }
    }

    protected bool ValidReleaseInput()
    {
        if (pressTime < GlobalSettings.validPressTime)
        {
            return false;
        }
        return true;
    }

    public void StartTutorial()
    {
        tutorialController.StartTutorial();
    }

    public void StartCalibrate()
    {
		Debug.Log ("START");
        currMode = MODE.CALIBRATE;
        canInteract = true;
        updateDelegate = UpdateStart;
        // Counter and total start from zero here. The first start phase then raises the counter to
        // 1, so the average in OnHoldPhase never divides by zero.
        timesCalibrated = 0;
        totalCalibratedTime = 0;
        gameState = GameStates.READY;
        lungs.GetComponent<FadeMeInOut>().Reset();
        lungs.GetComponent<FadeMeInOut>().FadeOut(0.5f);
        FadeMeInOut[] lungElements = lungs.GetComponentsInChildren<FadeMeInOut>();
        foreach (FadeMeInOut element in lungElements)
        {
            element.Reset();
            element.FadeOut(0.5f);
        }
        foreach (VariableFrameAnim pip in pips)
        {
            pip.GetComponent<FadeMeInOut>().FadeIn(0.5f);
            pip.GoToFrame(0);
        }
        // Turns off this object's Animator, which stops further enter-animation events from firing
        // during calibration.
        GetComponent<Animator>().enabled = false;
        UIController.SetButtonInteractable("Skip", false, false);
        breathIndicator.transform.position = calibrateBIPos;
        SendAnalyticsViewOnStart.SendScreen("Calibration Begins");
    }

    public void StartEnded()
    {
        SendAnalyticsViewOnStart.SendEvent(
                "In-Game",
				"Calibrated_Breath_Inhale",
				(long)BreathingCalculator.GetCalibratedInhale());

        // Adds UpdateEnded to the start-state update delegates with "+=", so it runs in addition
        // to anything already registered for that state.
        stateUpdateDelegates[(int)GameStates.START] += UpdateEnded;
    }


    void Start()
    {
        // Sets up the press and pan states and the delegates they switch to. updateDelegate starts
        // null, so no phase logic runs until StartCalibrate installs UpdateStart.
        inputPressState = GameStates.START; inputPanState = GameStates.RISE;
        press2Delegate = UpdateRise; release2Delegate = UpdateHold;
        if (touchController != null)
        {
            touchController.AddPressDelegate(OnStartPress);
            touchController.AddReleaseDelegate(OnRelease);
        }
        InitDelegates();
        updateDelegateNonState = UpdateGUITexts;
        updateDelegate = null;
        useCalibratedTime = false;

        if (!GlobalSettings.enableDevMenu && guiText != null)
        {
            guiText.gameObject.SetActive(false);
        }

        // Overwrites the inspector value with the indicator's scene position, so calibration
        // restores it after the tutorial moves it to tutorialBIPos.
        calibrateBIPos = breathIndicator.transform.position;
    }

    protected void InitDelegates()
    {
        inputPressState = GameStates.START; inputPanState = GameStates.RISE;
        press2Delegate = UpdateRise; release2Delegate = UpdateHold;

        // Start Phase
        int i = (int)GameStates.START;
        stateStartDelegates[i] = OnStartPhase;
        stateCheckEndDelegates[i] = WaitPlayerInput;

        // Rise Phase
        i = (int)GameStates.RISE;
        stateStartDelegates[i] = OnRisePhase;
        // ResetPressTime is added after OnRisePhase, so each rise measures its press from zero.
        stateStartDelegates[i] += ResetPressTime;
        stateCheckEndDelegates[i] = WaitPlayerInput;
        // IncrementPressTime comes first in the rise update list, so the prompt and throbber
        // handlers after it see the current frame's press time.
        stateUpdateDelegates[i] = IncrementPressTime;
        stateUpdateDelegates[i] += RiseEndAnim;
        stateUpdateDelegates[i] += RiseReleaseOKPrompt;
        stateUpdateDelegates[i] += ThrobberSlowdown;

        // Hold Phase
        i = (int)GameStates.HOLD;
        stateStartDelegates[i] = OnHoldPhase;
        // The hold, drop and low-hold phases all finish on CheckTimer instead of on player input.
        stateCheckEndDelegates[i] = CheckTimer;
        stateUpdateDelegates[i] = null;

        // Drop Phase
        i = (int)GameStates.DROP;
        stateStartDelegates[i] = OnDropPhase;
        stateCheckEndDelegates[i] = CheckTimer;
        stateUpdateDelegates[i] = null;

        // Low Hold Phase
        i = (int)GameStates.LOWHOLD;
        stateStartDelegates[i] = OnLowHoldPhase;
        stateCheckEndDelegates[i] = CheckTimer;
        stateUpdateDelegates[i] = LowHoldEndAnim;
    }

    protected void OnStartPhase()
    {
        timesCalibrated++;
        // The fourth start phase, reached after the third exhale, ends calibration. It disables
        // input, fades out the end elements and shows the averaged inhale for confirmation.
        if (timesCalibrated > 3)
        {
            canInteract = false;
            animTimer = 1;
            FadeMeInOut[] endFadeOuts = endFadeouts.GetComponentsInChildren<FadeMeInOut>();
            foreach (FadeMeInOut fader in endFadeOuts)
            {
                fader.FadeOut(0.3f);
            }
            calibrateConfirmUI.DisplayMe(BreathingCalculator.GetCalibratedInhale());
        }
        else
        {
            UIController.SetButtonInteractable("PressHold", true, false);
        }
        breathIndicator.ResetAnim();
        playerBI.FadeIn(0.5f);
        // Hands the round number and the READY state to the popups controller so it can pick that
        // round's popup group.
        caliPopupController.SetCurrParams(GameStates.READY, timesCalibrated);
        if (timesCalibrated < 3) throbberMid.FadeIn(0.5f);
    }

    protected void OnRisePhase()
    {
        // From round 3 the indicator plays a timed rise using the calibrated inhale duration.
        // Rounds 1 and 2 only set the overlay scale, because no average exists yet.
        if (timesCalibrated >= 3)
        {
            breathIndicator.StartRiseAnim(BreathingCalculator.GetInhaleDuration());
        }
        if(timesCalibrated <= 2)
        {
            breathIndicator.SetOverlayScale(1f);
        }

        if (lungs != null)
        {
            // Spreads all lung frames over the phase timer. For example, 30 frames with timer 3
            // gives speed 10.
            float speed = lungs.GetFrames() / timer;
            lungs.Play(true, false, speed);
        }
        if(!animFlag)
        {
            animFlag = true;
            if (inhaleBreath != null) inhaleBreath.BoolPlayTrue();
            if (windpipe != null)
            {
                if(timesCalibrated > 2) windpipe.TriggerStart();
            }
        }
        if (playerBI != null)
        {
            playerBI.FadeIn(0.5f);
        }

        UIController.SetButtonInteractable("PressHold", false, true);
        if (timesCalibrated < 3)
        {
            breatheIn.Rise();
            breatheIn.GetComponent<Animator>().speed = 1.333f;
            breatheIn.FadeIn(0.5f);
            throbber.StartRotate(180f, false, false);
            FadeMeInOut[] throbberElements = throbber.GetComponentsInChildren<FadeMeInOut>();
            foreach (FadeMeInOut element in throbberElements)
            {
                element.FadeIn(0.5f);
            }
        }
    }

    protected void OnHoldPhase()
    {
        lungs.Stop();
        breathIndicator.StartHold(timer);
        // Averages every accepted press so far. For example, presses of 3.0 and 4.0 give a total
        // of 7.0, which over 2 rounds stores 3.5.
        totalCalibratedTime += pressTime;
        Debug.Log("Calibrated time " + totalCalibratedTime + " " + pressTime);
        BreathingCalculator.SetCalibratedTime(totalCalibratedTime / timesCalibrated);
        
        if (animFlag)
        {
            animFlag = false;
            if (inhaleBreath != null) inhaleBreath.BoolPlayFalse();
            if (windpipe != null)
            {
                if(timesCalibrated > 2) windpipe.TriggerEnd();
            }
            lungs.Stop();
        }
        if (timesCalibrated < 3)
        {
            breatheIn.Still();
            breatheIn.FadeOut(0f);
            releaseWhenComfortable.FadeOut(0.5f);
            throbberMid.FadeOut(0.5f);

            throbber.lerpToZero = true;
            FadeMeInOut[] throbberElements = throbber.GetComponentsInChildren<FadeMeInOut>();
            foreach (FadeMeInOut element in throbberElements)
            {
                element.FadeOut(0.5f);
            }
        }
    }

    protected void OnDropPhase()
    {
        breathIndicator.StartDrop(timer);
        if (lungs != null)
        {
            // Uses the current frame instead of the total, so the lungs play back from wherever
            // the inhale stopped and finish within the drop timer.
            float speed = lungs.CurrentFrame() / timer;
            lungs.Play(false, true, speed);
        }
        if (exhaleBreath != null) exhaleBreath.TriggerStart();
        if (windpipeEx != null)
        {
            if(timesCalibrated > 2) windpipeEx.TriggerStart();
        }

        if (pips != null)
        {
            // Round n lights pips[n - 1]. The length check skips rounds beyond the number of pips.
            if (pips.Length > timesCalibrated - 1)
            {
                float speed = pips[timesCalibrated - 1].GetFrames() / timer;
                pips[timesCalibrated - 1].Play(true, false, speed);
            }
        }

        if (bodyPattern != null && timesCalibrated > 1)
        {
            // Round 2 flashes the body pattern at 0.7 and fades it out again. Round 3 and later
            // keep it at full strength and add the lightning.
            if (timesCalibrated == 2)
            {
                bodyPattern.FadeIn(timer * 0.5f, true, 0.7f);
                bodyPattern.FadeOut(timer * 0.5f);
            }
            else
            {
                bodyPattern.FadeIn(timer * 0.5f, true, 1);
                lightning.FadeIn(timer * 0.7f);
            }
        }

        // Round 2 is the only round where the lungs fade back in over the drop.
        if (timesCalibrated == 2)
        {
            lungs.GetComponent<FadeMeInOut>().FadeIn(timer);
            FadeMeInOut[] lungElements = lungs.GetComponentsInChildren<FadeMeInOut>();
            foreach (FadeMeInOut element in lungElements)
            {
                element.FadeIn(timer);
            }
        }
    }

    protected void OnLowHoldPhase()
    {
        SendAnalyticsViewOnStart.SendEvent(
            "In-Game",
            "Full_Breath_Calibration",
            true);

        SendAnalyticsViewOnStart.SendFullBreathPing();
        breathIndicator.StartLowHold(timer);
        if (exhaleBreath != null) exhaleBreath.TriggerEnd();
        if (windpipeEx != null)
        {
            if(timesCalibrated > 2) windpipeEx.TriggerEnd();
        }
    }

    protected void UpdateGUITexts()
    {
        if (guiText != null)
        {
            // Debug overlay. Start hides guiText unless the dev menu is enabled.
            guiText.text = string.Format(
                "Time held:  {0:F3} \nTimer: {1:F3}\nState: {2}\nHold Pos: {3}\nCali Num: {4}\n Cali time: {5:F3}",
                pressTime, timer, gameState, GlobalSettings.enemyHold, timesCalibrated, BreathingCalculator.GetInhaleDuration());
        }
    }

    protected void RiseEndAnim()
    {
        // Stops the inhale animations once timer is at most 1 second. animFlag keeps this from
        // running more than once per rise.
        if (timer > 1f || !animFlag) return;
        animFlag = false;
        if (inhaleBreath != null) inhaleBreath.BoolPlayFalse();
        if (windpipe != null)
        {
            if(timesCalibrated > 2) windpipe.TriggerEnd();
        }
    }

    protected void LowHoldEndAnim()
    {
        // Fades out the player indicator during the last half second of the low hold, if it is
        // still shown.
        if (timer < 0.5f && playerBI != null && playerBI.GetIsIn())
        {
            playerBI.FadeOut(0.5f);
        }
    }

    protected void GoNextScene()
    {
        if (PlayerMetaData.IsFirstTime())
        {
            SceneLoader.LoadScene("SailRepair", true);
        }
        else
        {
            SceneLoader.LoadScene("LevelSelect", true);
        }
    }

    protected void UpdateEnded()
    {
        // Runs only after calibration has finished (round count over 3) and while animTimer is
        // positive.
        if (animTimer <= 0f || timesCalibrated <= 3) return;

        animTimer -= Time.deltaTime;
        // On the first expiry the eyes fade in and 1.5 seconds are added. On the next expiry, with
        // the eyes shown, the scene changes.
        if (animTimer <= 0f)
        {
            if (!eyes.GetIsIn())
            {
                eyes.FadeIn(0.5f);
                animTimer += 1.5f;
            }
            else
            {
                GoNextScene();
            }
        }
    }

    protected void RiseReleaseOKPrompt()
    {
        // After half a second of pressing, the release prompt fades in on rounds 1 and 2, unless
        // it is already shown.
        if (pressTime < 0.5f || releaseWhenComfortable.GetFMIO().GetIsIn()) return;

        if (timesCalibrated < 3) releaseWhenComfortable.FadeIn(0.5f);
    }

    protected void ThrobberSlowdown()
    {
        if (pressTime < 1f || pressTime > 2f) return;
        if (timesCalibrated < 3)
        {
            // Between 1 and 2 seconds of pressing, the rotation speed eases from 180 down to 140.
            // For example, at 1.5 seconds it is 180 - 0.5 * 40 = 160.
            throbber.StartRotate(180f - (pressTime-1f) * 40f, false, false);
        }
    }
}

/*
 * Runs a breathing minigame one round at a time. A press starts an inhale, and a long enough
 * release moves on to holding. After that, the base class's per-state callback tables, filled in
 * InitDelegates, drive the start, rise, hold, drop and low-hold phases. The static srp points at
 * the live instance, so orb pickups, the ship glow and the timer reach it through static calls
 * without needing a reference. Each low hold ends a round and sizes the next orb wave from the
 * best catch so far; once maxRounds rounds are done, the start phase shows the end screen instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class SailRepairController_old : BreathController
{
    /// <summary>
    /// Static, so it outlives scene reloads; once Start sets it, the intro dialog is skipped on
    /// every later load in the same run.
    /// </summary>
    protected static bool hasPlayedSpeech = false;

    /// <summary>
    /// Instance whose Start ran most recently; the static Ping and getter methods do nothing or
    /// return defaults while it is null.
    /// </summary>
    protected static SailRepairController_old srp = null;
    /// <summary>
    /// Set by OnEndGame when the star rating is 0; being static, it carries into the reloaded scene
    /// and makes the rounds use firstTap2 instead of firstTap1.
    /// </summary>
    protected static bool showFailPrompt = false;

	public PlayerController breathIndicator;
	public PlayerTouchController touchController;
	public PlayerPathController ppc;
	public OrbAbsorber orbAbsorber;
	public OrbSpawnerController orbSpawner;
	public ShipGlowController shipGO;
	public FadeMeInOut playerGlow;
	public FadeMeInOut playerCircle;
	public FadeMeInOut[] perfectFeedback;
	public AnimatorTriggerer[] perfectFeedbackNew;
	public FadeMeInOut[] perfectFeedbackRings;
	public FadeMeInOut endScreen;
	public FadeMeInOut promptReleaseGO;
	public FadeMeInOut promptHoldBreath;
	public FloatySprite breatheIn;
	public FloatySprite breatheOut;
	public FadeMeInOut firstTap1;
	public FadeMeInOut firstTap2;
	public GUIText guiText;
	public GameObject hudBar;
	public TimerController timerController;

	public bool justStart = false;

	public GameObject pointsFx;
	public GameObject pointsFxLate;
	public GameObject pointsFxEarly;

	public GameObject fingerAnimatic;

	protected float timeSinceStart = 0f;
	protected float currDispTime = 0f;

	/// <summary>
	/// currOrbs counts pickups for round logic and dispCurrOrbs only those reported for display;
	/// prevOrbs snapshots currOrbs at each start phase, so the difference is one round's catch.
	/// </summary>
	protected int currOrbs = 0;
	protected int dispCurrOrbs = 0;
	protected int prevOrbs = 0;
	/// <summary>
	/// Best single-round catch so far, capped by the spawner's wave size in CalcNewOrbCount.
	/// </summary>
	protected int highestOrbInRound = 0;
	protected int orbsThisRound = 0;
	protected int orbsSpawnedThisRound = 0;
	/// <summary>
	/// Ascending wave sizes; CalcNewOrbCount picks the first entry above the best catch, or the
	/// last entry if none is above it.
	/// </summary>
	public int[] orbspawnAmount = new int[] {2, 4, 8, 12, 16, 20, 28, 36, 44};

	public int targetOrbs = 200;
	public int maxRounds = 6;
    public bool canInteract = true;

    protected bool hasStartAbsorb = false;

	/// <summary>
	/// Completed rounds: incremented in OnLowHoldPhase and compared with maxRounds in OnStartPhase
	/// to end the game.
	/// </summary>
	protected int timesPressed = 0;

	/// <summary>
	/// Replay reloads the current scene, so instance fields reset while the static flags keep their
	/// values.
	/// </summary>
	public void OnEndYes()
	{
		Application.LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Declining a replay sends a first-time player to the ending scene once and marks them done;
	/// everyone else goes to level select.
	/// </summary>
	public void OnEndNo()
	{
		if(PlayerMetaData.IsFirstTime())
		{
			PlayerMetaData.FirstTimeDone();
			SceneLoader.LoadScene("EndingScene");
		}
		else
		{
			SceneLoader.LoadScene("LevelSelect");
		}
	}

	/// <summary>
	/// Adds to the round-logic counters only; visual progress goes through PingCollectDisp.
	/// </summary>
	public static void PingCollect(int val = 1)
	{
		if(srp == null)
		{
			return;
		}
		srp.currOrbs += val;
		srp.orbsThisRound += val;
	}

	public static void PingCollectDisp(int val = 1)
	{
		if(srp == null || srp.shipGO == null)
		{
			return;
		}
		// Guards the division below; a zero target is permanently raised to 1.
		if(srp.targetOrbs == 0)
		{
			srp.targetOrbs = 1;
		}
		srp.dispCurrOrbs += val;
		// Multiplying by 1.0f forces float division: 50 shown of a 200 target gives 0.25, which
		// the ship treats as its progress.
		float endAlpha = 1.0f * srp.dispCurrOrbs / srp.targetOrbs;
		srp.shipGO.PingGlow(endAlpha);

		srp.UpdateHUDBar();
	}

	public static GameObject GetShip()
	{
		if(srp == null || srp.shipGO == null)
		{
			return null;
		}
		return srp.shipGO.GetTarget();
	}

	public static float S_GetTimer()
	{
		if(srp == null)
		{
			return 0f;
		}
		return srp.GetTimer();
	}

	/// <summary>
	/// Ignored until StartGame enables interaction, and while the base class reports the press
	/// state invalid; otherwise the per-frame update switches to press2Delegate, which Start sets
	/// to UpdateRise.
	/// </summary>
	public void OnStartPress()
	{
        if(!canInteract || !ValidPressState())
        {
            return;
        }
		updateDelegate = press2Delegate;
	}

	public void OnRelease()
	{
        if(!canInteract || !ValidPanState())
        {
            return;
        }
		// A press shorter than GlobalSettings.validPressTime cancels back to UpdateStart and
		// undoes the glow and circle shown at the rise; a long enough one continues to UpdateHold.
		if(ValidReleaseInput())
		{
			updateDelegate = release2Delegate;
		}
		else
		{
			updateDelegate = UpdateStart;
			breathIndicator.ResetAnim();
			if(playerGlow != null)
			{
				playerGlow.FadeOut(0.5f);
			}
			if(playerCircle != null)
			{
				playerCircle.Reset();
			}
		}
	}

	protected bool ValidReleaseInput()
	{
        if(pressTime < GlobalSettings.validPressTime)
        {
            // user took too short input
            return false;
        }

		return true;
	}


	/// <summary>
	/// Called either directly from Start or when the intro dialog finishes; input stays blocked
	/// until then.
	/// </summary>
	protected void StartGame()
	{
		updateDelegate = UpdateStart;
		canInteract = true;
		// Runs the wave-size calculation for its effect on the spawner; the first round's tracked
		// spawn count is then forced to 2.
		CalcNewOrbCount(0f, 0);
		orbSpawner.StartSpawn(0f);
		orbsSpawnedThisRound = 2;

		// for knowing when to display help
		timesPressed = 0;

		UIController.SetButtonInteractable("Tap", false, false);
		UIController.SetButtonInteractable("PressHold", true, false);
		if(timerController != null)
		{
			timerController.SetStartTimer(true, true);
		}
	}

	/// <summary>
	/// Clears srp only if it still points here, so a newer instance registered by its own Start is
	/// left in place.
	/// </summary>
	protected void OnDestroy()
	{
		if(srp == this)
		{
			srp = null;
		}
		base.OnDestroy();
	}

	void Start()
	{
		// srp and the touch delegates are set up before StartGame can run, because StartGame may
		// be called synchronously further down.
		srp = this;
		inputPressState = GameStates.START;
		inputPanState = GameStates.RISE;
		press2Delegate = UpdateRise;
		release2Delegate = UpdateHold;
        if(touchController != null)
        {
		    touchController.AddPressDelegate(OnStartPress);
		    touchController.AddReleaseDelegate(OnRelease);
        }

		InitDelegates();
		updateDelegateNonState = UpdateGUITexts;

		// Input is blocked here until StartGame runs, either right away or when the dialog
		// finishes.
		updateDelegate = null;
		canInteract = false;
		useCalibratedTime = false;

        if(!hasPlayedSpeech && !justStart)
        {
		    TapTapDialogController.StartDialog("StartDialog", StartGame);
        }
        else
        {
            StartGame();
        }
        hasPlayedSpeech = true;

		// The debug text overlay stays visible only when the dev menu is enabled.
		if(!GlobalSettings.enableDevMenu && guiText != null)
		{
			guiText.gameObject.SetActive(false);
		}
		UpdateHUDBar();

	}

	/// <summary>
	/// Stops the on-screen timer, shows the end screen and records a zero-star result in
	/// showFailPrompt for the next load.
	/// </summary>
	protected void OnEndGame()
	{
        canInteract = false;

		if(timerController != null)
		{
			timerController.SetStartTimer(false, false);
		}
		SendAnalyticsViewOnStart.SendScreen("Popper Game Ended");
		int starRating = EndGameScreen.S_DoEndGameScreen();
		showFailPrompt = false;
		if(starRating == 0)
		{
			showFailPrompt = true;
		}
	}

	/// <summary>
	/// Fills slots 2, 3, 4, 6 and 7 of the base class's start, end-check and per-frame tables; slot
	/// 3 chains several per-frame handlers with +=, so they run in the order added.
	/// </summary>
	protected void InitDelegates()
	{
		inputPressState = GameStates.START;
		inputPanState = GameStates.RISE;
		press2Delegate = UpdateRise;
		release2Delegate = UpdateHold;

		int subIdx;

		subIdx = 2;
		stateStartDelegates[subIdx] = OnStartPhase;
		stateCheckEndDelegates[subIdx] = WaitPlayerInput;
		stateUpdateDelegates[subIdx] = null;

		subIdx = 3;
		stateStartDelegates[subIdx] = OnRisePhase;
		stateStartDelegates[subIdx] += ResetPressTime;
		stateCheckEndDelegates[subIdx] = WaitPlayerInput;
		stateUpdateDelegates[subIdx] = IncrementPressTime;
		stateUpdateDelegates[subIdx] += UpdatePlayerStartToucher;
		stateUpdateDelegates[subIdx] += UpdatePlayerPos;
		stateUpdateDelegates[subIdx] += UpdatePlayerGlowFade;
		stateUpdateDelegates[subIdx] += UpdateDisableOrbOnRise;
		stateUpdateDelegates[subIdx] += PromptRelease;
		stateUpdateDelegates[subIdx] += UpdateFirstTapPrompts;

		subIdx = 4;
		stateStartDelegates[subIdx] = OnHoldPhase;
		stateCheckEndDelegates[subIdx] = CheckTimer;
		stateUpdateDelegates[subIdx] = null;

		subIdx = 6;
		stateStartDelegates[subIdx] = OnDropPhase;
		stateCheckEndDelegates[subIdx] = CheckTimer;
		stateUpdateDelegates[subIdx] = null;

		subIdx = 7;
		stateStartDelegates[subIdx] = OnLowHoldPhase;
		stateCheckEndDelegates[subIdx] = CheckTimer;
		stateUpdateDelegates[subIdx] = UpdatePlayerFade;
	}

	protected void OnStartPhase()
	{

		// Resets the breath meter for a new round; once timesPressed has reached maxRounds, the
		// game ends here and the rest of the round setup is skipped.
		breathIndicator.Reset();
		if(playerCircle != null && playerCircle.GetIsIn())
		{
			playerCircle.FadeOut(0.5f);
        }

		// pre end phase
		if(timesPressed >= maxRounds)
		{
			// do ending
			OnEndGame();
			return;
		}

		// Snapshot used by CalcNewOrbCount: currOrbs minus this value is the catch since this
		// start phase.
		prevOrbs = currOrbs;
		// show if no 2nd prompt
		if(!showFailPrompt)
		{
			if(firstTap1 != null)
			{
		    	firstTap1.FadeIn(0.05f);
			}
		}
		else if(firstTap2 != null)
		{
		    firstTap2.FadeIn(0.05f);
		}

		orbsThisRound = 0;
		// The finger demonstration appears only before the first completed round and is hidden
		// again at the rise.
		if (timesPressed == 0 && fingerAnimatic != null) {
			fingerAnimatic.SetActive (true);
		}
	}

	protected void OnRisePhase()
	{
		breathIndicator.StartRiseAnim(BreathingCalculator.GetInhaleDuration());
		orbAbsorber.OnStartHold();
		if(playerGlow != null)
		{
			playerGlow.FadeIn(0.5f);
		}
		if(playerCircle != null)
		{
			playerCircle.FadeIn(0.5f);
        }

		if(!showFailPrompt)
		{
			if(firstTap1 != null)
			{
		    	firstTap1.FadeOut(0.5f);
			}
			// Nulling the prompt after fading it means OnStartPhase and UpdateFirstTapPrompts
			// never show it again in this scene.
			firstTap1 = null;
		}
		else
		{
			if(firstTap2 != null)
			{
		    	firstTap2.FadeOut(0.5f);
			}
			firstTap2 = null;
		}

		// needed cause could have be set to true incorrectly during low hold
		UIController.SetButtonInteractable("PressHold", false, false);
		// rotate player
		if(playerGlow != null)
		{
			playerGlow.GetComponent<RotaterController>().StartRotate(60f, false, false);
		}
		// Re-armed at each rise, so UpdatePlayerStartToucher enables the toucher once per press.
		hasStartAbsorb = false;
		if(ppc != null)
		{
			ppc.StartPath(timer);
		}

		if(breatheIn != null)
		{
			// The animation speed set below scales with timer: a timer of 4.5 plays it at 1.5
			// times normal speed.
			breatheIn.Rise(false);
			// to sync to breath meter
			breatheIn.GetComponent<Animator>().speed = timer / 3f;
			breatheIn.FadeIn(0.5f);
		}
		if(fingerAnimatic != null)
		{
			fingerAnimatic.SetActive (false);
		}
	}

	/// <summary>
	/// Scores the finished inhale: records pressTime over the expected inhale duration (a 3 s press
	/// against a 4 s inhale gives 0.75), then maps breathRating to points and feedback.
	/// </summary>
	protected void OnHoldPhase()
	{
		// expected inhale time
		float inExpected = BreathingCalculator.GetInhaleDuration();
		// used for bot player
		BreathingCalculator.AddBreathStrength(pressTime / BreathingCalculator.GetInhaleDuration());


		breathIndicator.StartHold(timer);
		orbAbsorber.OnRelease();

		if(orbSpawner.killWhenSpawn)
		{
			orbSpawner.KillOrbs(false);
		};

		if(playerGlow != null && playerGlow.GetIsIn())
		{
			playerGlow.FadeOut(0.5f);
			Animator anim = playerGlow.GetComponent<Animator>();
			if(anim != null)
			{
				anim.SetTrigger("Start");
			}
		}

		// score for holding this round's breath
		int scoreMod = 0;
		// Rating 1 earns 50, rating 2 earns 35, rating 3 earns 20, and anything else earns 0.
		switch(breathRating)
		{
			case 1:
				scoreMod = 50;
				break;
			case 2:
				scoreMod = 35;
				break;
			case 3:
				scoreMod = 20;
				break;
			default:
				scoreMod = 0;
				break;
		}
		if(promptReleaseGO != null && promptReleaseGO.GetIsIn())
		{
			promptReleaseGO.FadeOut(0.5f);
		}
		// show points fx
		if(scoreMod != 0)
		{
		    // Nonzero points show pointsFx with the amount. With zero points, the late or early
		    // effect is picked by whether the press ran past the expected inhale, and an exact
		    // match shows nothing.
		    WinConController.PingScore(scoreMod, false, false);
			if(pointsFx != null)
			{
				// a tap on the shoulder...
				GameObject fx = (GameObject)GameObject.Instantiate(pointsFx, breathIndicator.transform.position, Quaternion.identity);
				Text textComp = fx.GetComponentInChildren<Text>();
				if(textComp != null)
				{
					textComp.text = "+" + scoreMod;
				}
				UIController.PutAsChild(fx);
			}
		}
		else if(inExpected < pressTime)
		{
			if(pointsFxLate)
			{
				// a nudge in the ribs...
				GameObject fx = (GameObject)GameObject.Instantiate(pointsFxLate, breathIndicator.transform.position, Quaternion.identity);
				Text textComp = fx.GetComponentInChildren<Text>();
				if(textComp != null)
				{
					textComp.text = "+0";
				}
				UIController.PutAsChild(fx);
			}
		}
		else if(inExpected > pressTime && pointsFxEarly != null)
		{
			// a preemptive strike!
			GameObject fx = (GameObject)GameObject.Instantiate(pointsFxEarly, breathIndicator.transform.position, Quaternion.identity);
			Text textComp = fx.GetComponentInChildren<Text>();
			if(textComp != null)
			{
				// scoreMod is 0 on this branch, so the text reads +0.
				textComp.text = "+" + scoreMod;
			}
			UIController.PutAsChild(fx);

		}

		// show end-round results
		// orb count, ratio, and basic points for stats
		ExhaleScoreScreen.S_InitDoScore(GetTimer(), breathController.DropTime(), orbsThisRound, scoreMod, true, 10 * orbsSpawnedThisRound + 50, timesPressed);

		// Rings are indexed by breathRating and skipped when it falls outside the array. The score
		// screen call above is given 10 per spawned orb plus 50, so an 8-orb wave reports 130.
		if(breathRating >= 0 && breathRating < perfectFeedbackRings.Length)
		{
			perfectFeedbackRings[breathRating].FadeIn(0.5f);
			perfectFeedbackRings[breathRating].FadeOut(0.5f);
			if(perfectFeedbackRings[breathRating].GetComponent<ScalePulser>() != null)
			{
				perfectFeedbackRings[breathRating].GetComponent<ScalePulser>().Pulse();
			}
		}

		// Stop path if able
		if( ppc != null)
		{
			ppc.StopPath();
		}


		// position spawn point if onscreen, not close, and still needs to spawn more
		if(orbsThisRound >= orbsSpawnedThisRound && OrbController.spawnPointMe)
		{
			// The spawn-point flag is cleared once the whole wave is caught, and set only in the
			// first round when orbs were missed.
			OrbController.spawnPointMe = false;
		}
		if(orbsThisRound < orbsSpawnedThisRound && timesPressed == 0)
		{
			OrbController.spawnPointMe = true;
		}

		if(promptHoldBreath != null)
		{
			promptHoldBreath.FadeIn(0.5f);
		}
		if(breatheIn != null)
		{
			breatheIn.Still();
			breatheIn.FadeOut(0.5f);
		}
	}

	protected void OnDropPhase()
	{
		breathIndicator.StartDrop(timer);

		// show ship
		orbSpawner.StartShip(timer);

		// stop path if still active
		if(ppc != null)
		{
			ppc.Reset();
		}

		if(promptHoldBreath != null)
		{
			promptHoldBreath.FadeOut(0.5f);
		}

		if(breatheOut != null)
		{
			breatheOut.Sink(false);
			breatheOut.FadeIn(0.5f);
			breatheOut.GetComponent<Animator>().speed = timer / 3f;
		}

	}

	protected void OnLowHoldPhase()
	{
		SendAnalyticsViewOnStart.SendEvent("In-Game", "Full_Breath", false);
		SendAnalyticsViewOnStart.SendFullBreathPing();

		// Incremented before the check below, so with maxRounds 6 the sixth low hold spawns no
		// wave and the next start phase ends the game.
		timesPressed++;
        breathIndicator.StartLowHold(timer);

		// now initialize this for next round
		if(timesPressed < maxRounds)
		{
			CalcNewOrbCount(timer, timesPressed);
			orbSpawner.StartSpawn(timer);
		}


		if(breatheOut != null)
		{
			breatheOut.Still();
			breatheOut.FadeOut(0.05f);
		}
	}


	protected void UpdatePlayerPos()
	{
		orbAbsorber.SetTargetMove(touchController.PressedPos());
	}

	protected void UpdatePlayerStartToucher()
	{
		// Waits for 0.5 of pressTime, then enables the toucher and glow once per rise.
		if(pressTime < 0.5f || hasStartAbsorb)
		{
			return;
		}
		hasStartAbsorb = true;
		orbAbsorber.EnableToucher();
		if(playerGlow != null)
		{
			playerGlow.FadeIn(0.5f);
		}
	}

	/// <summary>
	/// From a timer of 0.5 the rotation eases to zero; at 0 the glow fades only once, because the
	/// GetIsIn check fails after the first fade.
	/// </summary>
	protected void UpdatePlayerGlowFade()
	{
		// rotate on drop relative to fade
		if(timer <= 0.5f && playerGlow != null)
		{
			playerGlow.GetComponent<RotaterController>().lerpToZero = true;
		}

		// turn back to low hold status
		if(timer <= 0f && playerGlow != null && playerGlow.GetIsIn())
		{
			playerGlow.FadeOut(0.5f);

			Animator anim = playerGlow.GetComponent<Animator>();
			if(anim != null)
			{
				anim.SetTrigger("Start");
			}
		}
	}

	protected void UpdatePlayerFade()
	{
		// The fade length matches the 0.4 threshold, and the GetIsIn check keeps it from
		// restarting each frame.
		if(timer <= 0.4f && playerGlow != null && playerCircle != null && playerCircle.GetIsIn())
		{
			playerCircle.FadeOut(0.4f);
		}
	}

	/// <summary>
	/// Debug readout assigned as the non-state update in Start.
	/// </summary>
	protected void UpdateGUITexts()
	{
		if (guiText != null) {
			guiText.text = string.Format ("Time held:  {0:F3} \nTimer: {1:F3}\nState: {2}\nHold Pos: {3}\nCalc time: {4:F3}", pressTime, timer, gameState, GlobalSettings.enemyHold, BreathingCalculator.GetInhaleDuration());
		}
	}

	/// <summary>
	/// Example: a best catch of 5 skips 2 and 4 and stops at 8, while 50 runs off the end and keeps
	/// the last entry, 44; an empty array leaves 0.
	/// </summary>
	protected void CalcNewOrbCount(float time, int timesPressed)
	{
		// just return if nil
		if(orbspawnAmount == null)
		{
			return;
		}

		// The best catch is the larger of the stored best and this round's catch, capped at the
		// spawner's current wave size so it cannot exceed what was offered.
		highestOrbInRound = Mathf.Max(highestOrbInRound, currOrbs - prevOrbs);
		int lastOrbs = orbSpawner.GetOrbNum();
		highestOrbInRound = Mathf.Min(highestOrbInRound, lastOrbs);

		// depending on how many were collected last round, increment spawning
		int newOrbs = 0;
		for(int i = 0; i < orbspawnAmount.Length; i++)
		{
			newOrbs = orbspawnAmount[i];
			if(highestOrbInRound < newOrbs)
			{
				break;
			}
		}
		orbSpawner.SetOrbNum(newOrbs);
		orbsSpawnedThisRound = newOrbs;
	}

	protected void UpdateDisableOrbOnRise()
	{
		if(timer <= 0f)
		{
			orbAbsorber.DisableOrbToucher();
		}
	}

	protected void PromptRelease()
	{
		// Shown once timer falls to -0.6 or below, and only if not already visible; it also hides
		// the breathe-in cue.
		if(promptReleaseGO == null || promptReleaseGO.GetIsIn() || timer > -0.6f)
		{
			return;
		}
		promptReleaseGO.FadeIn(0.5f);
		if(breatheIn != null)
		{
			breatheIn.FadeOut(0.5f);
		}
	}

	protected void UpdateHUDBar()
	{
		// Width is the shown fraction of targetOrbs, clamped at 1 so an overshoot fills the bar
		// without growing past it; a zero target leaves the bar unchanged.
		if(hudBar == null || targetOrbs == 0)
		{
			return;
		}
		Vector3 scale = hudBar.transform.localScale;
		scale.x = Mathf.Min(1.0f, (dispCurrOrbs * 1.0f) / targetOrbs);
		hudBar.transform.localScale = scale;
	}

	// to handle cases where dialog take long
	protected void UpdateFirstTapPrompts()
	{
		// Hides the current first-tap prompt once timer has dropped to half of startTime, choosing
		// the prompt by showFailPrompt.
		if(timer > startTime * 0.5f)
		{
			return;
		}
		if(!showFailPrompt)
		{
			if(firstTap1 != null)
			{
				firstTap1.FadeOut(0.5f);
			}
			firstTap1 = null;
		}
		else
		{
			if(firstTap2 != null)
			{
				firstTap2.FadeOut(0.5f);
			}
			firstTap2 = null;
		}
	}
}

/*
 * Runs a breathing-paced orb-collecting round loop on top of BreathController. Start registers
 * this instance as the static srp, wires press and release from the touch controller, and fills
 * the per-state start, end-check and update delegate slots 2 to 7. In each round, a press during
 * the wait-drop state switches to the drop state, where the absorber follows the finger. A release
 * held long enough then switches to the low-hold state, which scores the breath and shows
 * feedback. Orb code reports through the static PingCollect and PingCollectDisp, which feed the
 * round counts, the ship glow and the HUD bar. The hold phase counts rounds and sizes the next
 * spawn from orbspawnAmount; once maxRounds is reached the end screen runs, and OnEndYes or
 * OnEndNo choose the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SailRepairController : BreathController {
	//variables
    protected static bool hasPlayedSpeech = false;
    /// <summary>
    /// Static for the same reason; OnEndGame sets it from the star rating, and later loads read it
    /// to choose firstTap2 instead of firstTap1.
    /// </summary>
    protected static bool showFailPrompt = false;

	/// <summary>
	/// Spawn-size ladder read by CalcNewOrbCount, which picks the first entry greater than the
	/// player's best round, so the entries are expected in ascending order.
	/// </summary>
	public int[] orbspawnAmount = new int[]{2,4,8,12,16,20,28,36,44};
    /// <summary>
    /// Divisor for both the ship glow percent and the HUD bar fill.
    /// </summary>
    public int targetOrbs = 200;
    /// <summary>
    /// Compared with timesPressed: spawns are only resized while timesPressed is below it, and the
    /// wait-drop phase ends the game once timesPressed reaches it.
    /// </summary>
    public int maxRounds = 6;
	//game objects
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
    public bool canInteract = true;
    /// <summary>
    /// -1 means no hold phase has run yet; OnHoldPhase raises it to 0 on the first hold, and round
    /// 0 is the one that shows the finger animation.
    /// </summary>
    protected int timesPressed = -1;
    /// <summary>
    /// When true, Start skips the dialog even if it has never played.
    /// </summary>
    public bool justStart = false;
    public GameObject pointsFx;
    public GameObject pointsFxLate;
    public GameObject pointsFxEarly;
    public GameObject fingerAnimatic;
    public AnimatorTriggerer fingerTap;
	
	//float trackers
	protected float timeSinceStart, currDispTime;
	
	//orb count tracking
	protected int currOrbs, dispCurrOrbs, prevOrbs, highestOrbInRound;
    /// <summary>
    /// orbsThisRound is zeroed in each wait-drop phase and raised by PingCollect; OnLowHoldPhase
    /// compares it with orbsSpawnedThisRound.
    /// </summary>
    protected int orbsThisRound, orbsSpawnedThisRound;

	/// <summary>
	/// Makes UpdatePlayerStartToucher enable the toucher only once per drop; OnDropPhase clears it.
	/// </summary>
	protected bool hasStartAbsorb = false;
    //new end game functions
    public void OnEndYes() {
        // Reloads the current scene; the static flags keep their values across the reload.
        Application.LoadLevel(Application.loadedLevel);
    }
    public void OnEndNo() {
        // On the first completed play the first-time flag is recorded and the ending scene loads;
        // every later play goes to level select.
        if(PlayerMetaData.IsFirstTime()){
            PlayerMetaData.FirstTimeDone();
            SceneLoader.LoadScene("EndingScene",true);
        }
		else {
			SceneLoader.LoadScene ("LevelSelect",true);
		}
    }
    //end of new end game functions
	protected static SailRepairController srp = null;
    /// <summary>
    /// Feeds the gameplay totals: currOrbs drives spawn sizing through currOrbs - prevOrbs, and
    /// orbsThisRound drives the score screen and the spawn-point check. The displayed total is kept
    /// separately by PingCollectDisp.
    /// </summary>
    public static void PingCollect (int val = 1){
        if(srp == null){
            return;
        }
        srp.currOrbs += val;
        srp.orbsThisRound += val;
    }
	public static void PingCollectDisp(int val = 1){
		if(srp == null || srp.shipGO == null){
			return;
		}
        // Guards the division below; it does this by rewriting the public field to 1.
        if (srp.targetOrbs == 0) {
            srp.targetOrbs = 1;
        }
		srp.dispCurrOrbs += val;		
		// The 1f forces float division, so 50 of 200 gives 0.25 instead of the integer result 0.
		float percent = 1f * srp.dispCurrOrbs/srp.targetOrbs;
		srp.shipGO.PingGlow(percent);
        srp.UpdateHUDBar();
	}
	public static GameObject GetShip(){
		if(srp == null || srp.shipGO == null){
			return null;
		}
		return srp.shipGO.GetTarget();
	}
	public static float S_GetTimer () {
		if(srp == null){
			return 0;
		}
		return srp.GetTimer();
	}
	
	//in game functions
	public void OnStartPress(){
		// press2Delegate is UpdateDrop, as set in Start and InitDelegates.
		if(canInteract && ValidPressState()){
        	updateDelegate = press2Delegate;
		}
    }
    public void OnRelease () {
        if (!canInteract || !ValidPanState()) {
            return;
        }
		// A release shorter than GlobalSettings.validPressTime is not scored. The state returns to
		// waiting for a press, and the indicator, glow and circle are reset.
		if(ValidReleaseInput()){
            updateDelegate = release2Delegate;
		}
        else {
            updateDelegate = UpdateWaitDrop;
            //drop was invalid reset
            breathIndicator.ResetAnim();
            if (playerGlow != null) {
				playerGlow.FadeOut(0.5f);
			}
			if (playerCircle != null) {
				playerCircle.Reset();
			}
        }
    }

	protected bool ValidReleaseInput(){
		if(pressTime < GlobalSettings.validPressTime){
			return false;
		}
		return true;
	}

    /// <summary>
    /// Enables interaction, sizes the first spawn and resets the round counter. It must run before
    /// any press is accepted, because Start leaves canInteract false and updateDelegate null.
    /// </summary>
    protected void StartGame() {
        updateDelegate = UpdateStart;
        canInteract = true;
        // At game start this picks the first ladder entry greater than highestOrbInRound.
        CalcNewOrbCount(0, 0);
        orbSpawner.StartSpawn(0);
        // Overwrites the value CalcNewOrbCount just stored here; the spawner keeps the count that
        // SetOrbNum gave it.
        orbsSpawnedThisRound = 2;
        timesPressed = -1;
        UIController.SetButtonInteractable("Tap", false, false);
        UIController.SetButtonInteractable("PressHold", true, false);
        if (timerController != null) {
            timerController.SetStartTimer(true, true);
        }
    }

    /// <summary>
    /// Clears srp only if it still points at this instance, so another instance that has already
    /// registered keeps its reference; the base cleanup still runs.
    /// </summary>
    protected new void OnDestroy() {
        if (srp == this) {
            srp = null;
        }
        base.OnDestroy();
    }
	// Use this for initialization
	void Start () {
		// Registered first so that static pings from orbs reach this instance.
		srp = this;
        inputPressState = GameStates.WAITDROP;
        inputPanState = GameStates.DROP;
        press2Delegate = UpdateDrop;
        release2Delegate = UpdateLowHold;
		if(touchController != null){
			touchController.AddPressDelegate(OnStartPress);
			touchController.AddReleaseDelegate(OnRelease);
		}
		
		// Sets the same press and pan states and delegates as the lines above, and also fills the
		// per-state tables.
		InitDelegates();
        updateDelegateNonState = UpdateGUITexts;
		
        // Nothing runs per state and input is ignored until StartGame, which comes either as the
        // dialog's completion callback or directly below.
        updateDelegate = null;
        canInteract = false;
        useCalibratedTime = true;
        //if this dialog box has not been played, play it. Otherwise just start game
        if (!hasPlayedSpeech && !justStart) {
            TapTapDialogController.StartDialog("StartDialog", StartGame);
        }
        else {
            StartGame();
        }
        // Set after the branch, so it is already true while the dialog is still on screen.
        hasPlayedSpeech = true;

        if (!GlobalSettings.enableDevMenu && guiText != null) {
            guiText.gameObject.SetActive(false);
        }
        UpdateHUDBar();
	}
    protected void OnEndGame() {
        canInteract = false;
        if (timerController != null) {
            timerController.SetStartTimer(false, false);
        }
        //report analytics on game end
        SendAnalyticsViewOnStart.SendScreen("Popper Game Ended");
        int starRating = EndGameScreen.S_DoEndGameScreen();
        // Cleared on every game end, so a passing result removes an earlier fail prompt.
        showFailPrompt = false;
        // A star rating of 0 switches later rounds to the alternate first-tap prompt, firstTap2.
        if (starRating == 0) {
            showFailPrompt = true;
        }
    }
	//function to set all the delegates for the breath entries
	protected void InitDelegates () {
		inputPressState = GameStates.WAITDROP;
        inputPanState = GameStates.DROP;
		
        press2Delegate = UpdateDrop;
        release2Delegate = UpdateLowHold;
		
        int i = 2;
		stateStartDelegates[i] = OnStartPhase;
		stateCheckEndDelegates[i] = CheckTimer;
		stateUpdateDelegates[i] = null;
		//in
        i = 3;
		stateStartDelegates[i] = OnRisePhase;
		stateCheckEndDelegates[i] = CheckTimer;
		//breath hold
        i = 4;
		stateStartDelegates[i] = OnHoldPhase;
		stateCheckEndDelegates[i] = CheckTimer;
        stateUpdateDelegates[i] = UpdatePlayerFade;

        //wait for player input drop
        i = 5;
        stateStartDelegates[i] = OnWaitDropPhase;
		stateCheckEndDelegates[i] = WaitPlayerInput;
        stateUpdateDelegates[i] = PromptTap;

		i = 6;
		stateStartDelegates[i] = OnDropPhase;
		// Chained after OnDropPhase so that each drop measures pressTime from zero.
		stateStartDelegates[i] += ResetPressTime;
        stateCheckEndDelegates[i] = WaitPlayerInput;
		stateUpdateDelegates[i] = IncrementPressTime;
		stateUpdateDelegates[i] += UpdatePlayerStartToucher;
		stateUpdateDelegates[i] += UpdatePlayerPos;
		stateUpdateDelegates[i] += UpdatePlayerGlowFade;
		stateUpdateDelegates[i] += UpdateDisableOrbOnRise;
		stateUpdateDelegates[i] += PromptRelease;
        stateUpdateDelegates[i] += UpdateFirstTapPrompts;
		//out 0
        i = 7;
		stateStartDelegates[i] = OnLowHoldPhase;
		stateCheckEndDelegates[i] = CheckTimer;
		stateUpdateDelegates[i] = null;
	}
    //switch out to new state, never have wait
    protected void OnStartPhaseNew() {

        breathIndicator.Reset();
        if (playerCircle != null && playerCircle.GetIsIn()) {
            playerCircle.FadeOut(0.5f);
        }
        if (promptHoldBreath != null) {
            promptHoldBreath.FadeOut(0.5f);
        }
        if (timesPressed >= maxRounds) {
            OnEndGame();
            return;
        }
    }
    //this off is for wait
    protected void OnStartPhase() {
        
        breathIndicator.Reset();
	}
    //this one we can reuse sound, bubble, and other effects
    protected void OnRisePhase() {
        breathIndicator.StartRiseAnim(GetTimer());
		if(playerCircle != null){
      		playerCircle.FadeIn(0.5f);
		}
        if (breatheIn != null) {
            breatheIn.Rise();
            //speed it up so animations looks like it takes longer
            breatheIn.GetComponent<Animator>().speed = timer / 3f;
            breatheIn.FadeIn(0.5f);
        }

		// No ship start before the first hold has run.
		if(timesPressed != -1){
        	orbSpawner.StartShip(timer);
		}
		if(ppc != null){
			ppc.Reset();	
		}	
    }
    //some kind of starting effect hold
    //play not lets start again sound
    protected void OnHoldPhase() {
        breathIndicator.StartHold(timer);
        if (promptHoldBreath != null) {
            promptHoldBreath.FadeIn(0.5f);
        }
        if (breatheIn != null) {
            breatheIn.Still();
            breatheIn.FadeOut(0.5f);
        }
        timesPressed++;
        // Round 0 keeps the spawn that StartGame set up, and rounds 1 to maxRounds-1 are resized
        // from the latest collection. At maxRounds nothing spawns, because the next wait-drop
        // phase ends the game.
        if (timesPressed != 0 && timesPressed < maxRounds) {
            CalcNewOrbCount(timer, timesPressed);
            orbSpawner.StartSpawn(timer);
        }
	}
    //wait a second for the inhale to start
    protected void OnWaitDropPhase() {
        breathIndicator.Reset();
        if (playerCircle != null && playerCircle.GetIsIn()) {
            playerCircle.FadeOut(0.5f);
        }
        if (promptHoldBreath != null) {
            promptHoldBreath.FadeOut(0.5f);
        }
        // With maxRounds 6, the game ends on the wait-drop that follows the hold which raised
        // timesPressed to 6, the seventh hold since StartGame.
        if (timesPressed >= maxRounds) {
            OnEndGame();
            return;
        }

        // Snapshot taken so that CalcNewOrbCount, at the next hold, can measure the orbs collected
        // after this point.
        prevOrbs = currOrbs;
        if (!showFailPrompt) {
            if (firstTap1 != null) {
                firstTap1.FadeIn(0.05f);
            }
        }
        else {
            if (firstTap2 != null) {
                firstTap2.FadeIn(0.05f);
            }
        }

        orbsThisRound = 0;
        if (timesPressed == 0 && fingerAnimatic != null) {
            fingerAnimatic.SetActive(true);
        }
    }

    protected void OnDropPhase() {
		// The drop animation lasts 1.3333 times the inhale, so a 3 s inhale gives about 4 s.
		breathIndicator.StartDrop(BreathingCalculator.GetInhaleDuration() * 1.3333f);
        if (breatheOut != null) {
            breatheOut.Sink();
            breatheOut.FadeIn(0.5f);
            //speed it up so animations looks like it takes longer
            breatheOut.GetComponent<Animator>().speed = timer / 3f;
        }
		orbAbsorber.OnStartHold();
		if(playerGlow != null){
			playerGlow.FadeIn(0.5f);
		}

		if(playerCircle != null){
			playerCircle.FadeIn(0.5f);
		}

        if (!showFailPrompt) {
            if(firstTap1 != null){
                firstTap1.FadeOut(0.5f);
            }
            // Nulled so the prompt does not return in later rounds of this scene load; PromptTap
            // and UpdateFirstTapPrompts test for null.
            firstTap1 = null;
        }
        else {
            if (firstTap2 != null) {
                firstTap2.FadeOut(0.5f);
            }
            firstTap2 = null;
        }
		
		UIController.SetButtonInteractable("PressHold",false,false);

		if(playerGlow != null){
			playerGlow.GetComponent<RotaterController>().StartRotate(60);
		}
		
		// Cleared so the toucher is enabled again in this drop.
		hasStartAbsorb = false;
		if(ppc != null){
			ppc.StartPath(timer);
		}

        if (fingerAnimatic != null) {
            fingerAnimatic.SetActive(false);
        }
        if (fingerTap != null) {
            fingerTap.BoolPlayFalse();
        }

	  }
    protected void OnLowHoldPhase() {
        SendAnalyticsViewOnStart.SendEvent("In-Game", "Full_Breath", false);
        SendAnalyticsViewOnStart.SendFullBreathPing();

        breathIndicator.StartLowHold(timer);
        if (breatheOut != null) {
            breatheOut.Still();
            breatheOut.FadeOut(0.05f);
        }
		// Worked example: pressTime 3 with dropTimeFraction 0.75 gives a timeRatio of 4, and an
		// inhale of 4 then gives a strength of 1.
		float timeRatio = pressTime/dropTimeFraction;
		float inhaleTime = BreathingCalculator.GetInhaleDuration();
		float pressedStrength = timeRatio/BreathingCalculator.GetInhaleDuration();
		BreathingCalculator.AddBreathStrength(pressedStrength);
		orbAbsorber.OnRelease();
        if (orbSpawner.killWhenSpawn) {
            orbSpawner.KillOrbs(false);
        }
        if (playerGlow != null && playerGlow.GetIsIn()) {
            playerGlow.FadeOut(0.5f);
            Animator playerGlowAnimator = playerGlow.GetComponent<Animator>();
            if(playerGlowAnimator != null){
                playerGlowAnimator.SetTrigger("Start");
            }
        }
		int points = 0;
		// Ratings 1, 2 and 3 give 50, 35 and 20 points; any other rating gives 0.
		switch(breathRating){
			case 1:
				points = 50;
				break;
			case 2:
				points = 35;
				break;
			case 3:
				points = 20;
				break;
		}
		if(promptReleaseGO != null && promptReleaseGO.GetIsIn()){
            promptReleaseGO.FadeOut(0.5f);
		}
		if(points != 0){
			WinConController.PingScore(points);
			if(pointsFx != null){
				GameObject instPF = (GameObject)MonoBehaviour.Instantiate(pointsFx,breathIndicator.transform.position,Quaternion.identity);
				Text pointsText = instPF.GetComponentInChildren<Text>();
				if(pointsText != null){
					pointsText.text = "+"+points;
				}
				UIController.PutAsChild(instPF);
			}
		}
		else if(inhaleTime < timeRatio && pointsFxLate){
			GameObject instPF = (GameObject)MonoBehaviour.Instantiate(pointsFxLate,breathIndicator.transform.position,Quaternion.identity);
			Text pointsText = instPF.GetComponentInChildren<Text>();
			if(pointsText != null){
				pointsText.text = "+0";
			}
			UIController.PutAsChild(instPF);
		}
		else if(inhaleTime > timeRatio && pointsFxEarly != null){
			GameObject instPF = (GameObject)MonoBehaviour.Instantiate(pointsFxEarly,breathIndicator.transform.position,Quaternion.identity);
			Text pointsText = instPF.GetComponentInChildren<Text>();
			if(pointsText != null){
				pointsText.text = "+"+points;
			}
			UIController.PutAsChild(instPF);
		}

        //exhale score screen extra parameters
        ExhaleScoreScreen.S_InitDoScore(GetTimer(), BreathController.breathController.DropTime(), orbsThisRound, points, true, 10 * orbsSpawnedThisRound + 50, timesPressed);

		// The rating indexes the ring array; a rating outside its range shows no ring.
		if(breathRating >= 0 && breathRating < perfectFeedbackRings.Length){
			perfectFeedbackRings[breathRating].FadeIn(0.5f);
            perfectFeedbackRings[breathRating].FadeOut(0.5f);
            if (perfectFeedbackRings[breathRating].GetComponent<ScalePulser>() != null) {
                perfectFeedbackRings[breathRating].GetComponent<ScalePulser>().Pulse();
            }
		}
		if(ppc != null){
			ppc.StopPath();
		}
        // The spawn-point flag is cleared whenever every orb of the round was collected, and set
        // only when round 0 missed some.
        if (orbsThisRound >= orbsSpawnedThisRound && OrbController.spawnPointMe) {
            OrbController.spawnPointMe = false;
        }
        if (orbsThisRound < orbsSpawnedThisRound && timesPressed == 0) {
            OrbController.spawnPointMe = true;
        }
        if (promptHoldBreath != null) {
            promptHoldBreath.FadeIn(0.5f);
        }
	}
	
	protected void UpdatePlayerPos(){
		// Runs every frame of the drop, moving the absorber toward the pressed position.
		orbAbsorber.SetTargetMove(touchController.PressedPos());
	}
	protected void UpdatePlayerStartToucher(){
		// Enables the toucher after 0.5 s of pressing, once per drop.
		if(pressTime < 0.5f || hasStartAbsorb){
			return;
		}
		hasStartAbsorb = true;
		orbAbsorber.EnableToucher();
		if(playerGlow != null){
			playerGlow.FadeIn(0.5f);
		}
	}
	protected void UpdatePlayerGlowFade(){
		// At or below 0.5 the rotation eases to zero; at or below 0 the glow fades and its
		// animator gets the Start trigger.
		if(timer <= 0.5f && playerGlow != null){
			playerGlow.GetComponent<RotaterController>().lerpToZero = true;
		}
		if(timer <= 0f && playerGlow != null && playerGlow.GetIsIn()){
			playerGlow.FadeOut(0.5f);
            Animator playerGlowAnimator = playerGlow.GetComponent<Animator>();
            if (playerGlowAnimator != null) {
                playerGlowAnimator.SetTrigger("Start");
            }
		}
	}
	protected void UpdatePlayerFade(){
		if(timer <= 0.4f && playerCircle != null && playerCircle.GetIsIn()){
			playerCircle.FadeOut(0.4f);
		}
	}
	protected void UpdateGUITexts(){
        if (guiText != null) {
            // Debug readout; Start hides it unless the dev menu is enabled.
            guiText.text = string.Format("Time held:  {0:F3} \nTimer: {1:F3}\nState: {2}\nHold Pos: {3}\nCalc time: {4:F3}", pressTime, timer, gameState, GlobalSettings.enemyHold, BreathingCalculator.GetInhaleDuration());
        }
	}

    //at the end of the latest hold, check the score,  then iterate
    protected void CalcNewOrbCount(float time, int timesPressed){
        if(orbspawnAmount == null){
            return;
        }
        //check if more power we have, previous cur count - highest count in the run

        highestOrbInRound = Mathf.Max(highestOrbInRound, currOrbs - prevOrbs);

        //cannot go for bigger power
        int curOrbSpawn = orbSpawner.GetOrbNum();
        highestOrbInRound = Mathf.Min(highestOrbInRound, curOrbSpawn);

        //loop forever until found this one, only change spawn not max so we can fail and still win
        int orbSpawn = 0;
        // Picks the first entry greater than the best: with the default ladder a best of 5 skips 2
        // and 4 and picks 8. At 44 or more the loop finishes on the last entry, 44, and an empty
        // array leaves 0.
        for (int i = 0; i < orbspawnAmount.Length; i++) {
            orbSpawn = orbspawnAmount[i];
            if (highestOrbInRound < orbSpawn) {
                break;
            }
        }
        orbSpawner.SetOrbNum(orbSpawn);
        orbsSpawnedThisRound = orbSpawn;
	}

    protected void UpdateDisableOrbOnRise(){
        if (timer <= 0f) {
            // Stops orb collection once the timer reaches 0.
            orbAbsorber.DisableOrbToucher();
        }
    }

    protected void PromptTap() {
        // After the first-tap prompt has been cleared, the finger tap plays once the timer is at
        // or below -1.
        if (timer <= -1f && firstTap1 == null && fingerTap != null) {
            fingerTap.BoolPlayTrue();
        }
    }

    protected void PromptRelease() {
        // Fades in the release prompt only once, after the timer has reached -0.6; the breathe-in
        // sprite fades out at the same time.
        if (promptReleaseGO == null || promptReleaseGO.GetIsIn() || timer > -0.6f) {
            return;
        }
        promptReleaseGO.FadeIn(0.5f);
        if (breatheIn != null) {
            breatheIn.FadeOut(0.5f);
        }
    }

    protected void UpdateHUDBar() {
        if (hudBar == null || targetOrbs == 0) {
            return;
        }
        Vector3 curScale = hudBar.transform.localScale;
        // For example, 150 of 200 gives a scale of 0.75, and 250 of 200 is clamped to 1.
        curScale.x = Mathf.Min(1,(float)dispCurrOrbs / (float)targetOrbs);
        hudBar.transform.localScale = curScale;
    }

    protected void UpdateFirstTapPrompts() {
        // The active prompt is hidden once the timer is at or below half of startTime, for example
        // at 2 when startTime is 4.
        if (timer > startTime * 0.5f) {
            return;
        }
        if (!showFailPrompt) {
            if (firstTap1 != null) {
                firstTap1.FadeOut(0.5f);
            }
            firstTap1 = null;
        }
        else {
            if (firstTap2 != null) {
                firstTap2.FadeOut(0.5f);
            }
            firstTap2 = null;
        }
    }
}

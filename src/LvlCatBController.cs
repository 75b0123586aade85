/*
 * Runs a breathing-driven level in which a press starts the rise state and a long enough release
 * moves on to hold; a release that is too short returns to start and undoes the rise visuals.
 * Start registers the touch callbacks and fills the per-state start, end-check and update delegate
 * slots indexed by GameStates, then calls StartGame. Each completed breath increments
 * timesPressed, resizes the next orb wave from the best round so far and may spawn obstacles.
 * Frame-level non-state delegates copy scores from WinConController and run down the obstacle
 * cooldown. When the start phase finds the win condition met, the end screen offers a replay or an
 * exit.
 */
using UnityEngine;

/// <summary>
/// State Management for Cat B
/// </summary>
public class LvlCatBController : BreathController {
    /// <summary>
    /// Gates OnStartPress and OnRelease. Start sets it false before StartGame sets it true, and
    /// OnEndGame clears it again.
    /// </summary>
    public bool canInteract = true;

    /*
     * Media references
     */
    public PlayerController breathIndicator;
    public PlayerTouchController touchController;
    public OrbAbsorber orbAbsorber;
    public OrbSpawnerController orbSpawner;
    public ObstacleSpawner[] obstacleSpawners;
    public PlayerPathController playerPather;
    public PlayerDamagerController pdc;

    public GameObject shipGO;
    public FlashMe shipFlasher;

    public FadeMeInOut playerGlow;
    public FadeMeInOut playerCircle;
    public FadeMeInOut[] perfectFeedback;
    /// <summary>
    /// Indexed by the perfect rating from PerfectRingController in OnHoldPhase; ratings outside the
    /// array show nothing.
    /// </summary>
    public AnimatorTriggerer[] perfectFeedbackNew;
    public FadeMeInOut endScreen;
    public FadeMeInOut promptReleaseGO;
    public FadeMeInOut firstTap1;
    public FadeMeInOut firstTap2;

    public GUIText guiText;

    public GameObject hudBar;

    public TimerController timerController;

    /*
     * Internal control variables
     */
    protected float timeSinceStart;
    protected float currDispTime;
    /// <summary>
    /// Synced from WinConController.CurrScore on every non-state update; prevOrbs snapshots it at
    /// each start phase, so their difference is the orbs gained in one breath.
    /// </summary>
    protected int currOrbs;
    protected int dispCurrOrbs;
    protected int prevOrbs;
    /// <summary>
    /// Best single-breath gain seen so far, capped by the spawner's current orb count;
    /// CalcNewOrbCount uses it to choose the next spawn tier.
    /// </summary>
    protected int highestOrbInRound;
    protected bool hasStartAbsorb;
    /// <summary>
    /// Counts full breaths, meaning low hold phases reached; obstacles can only spawn once it
    /// exceeds 3.
    /// </summary>
    protected int timesPressed;
    public float obstacleSpawnInterval = 2;
    /// <summary>
    /// Cooldown that UpdateObstacleSpawnCounter runs down in scaled time; OnLowHoldPhase spawns
    /// obstacles only when it is at or below zero, then resets it to obstacleSpawnInterval.
    /// </summary>
    public float obstacleSpawnCounter;
    /// <summary>
    /// Makes the start prompt fade in only on the first start phase of the scene.
    /// </summary>
    protected bool hasPromptSpawned;

    public FadeMeInOut prompt;

    /*
     * Configuration variables
     */
    public int[] orbspawnAmount = new int[]{2, 4, 8, 12, 16, 20, 28, 36, 44};




    /// <summary>
    /// Triggers by endscreen, when yes button is pressed
    /// </summary>
    public void OnEndYes() {
        // Reloads the current level, so replaying starts over with fresh scene state.
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Triggers by endscreen, when no button is pressed
    /// </summary>
    public void OnEndNo() {
        // The first-time flag is cleared before the ending scene loads, so later "no" answers go
        // straight to level select.
        if (PlayerMetaData.IsFirstTime()) {
            PlayerMetaData.FirstTimeDone();
            SceneLoader.LoadScene("EndingScene", true);
        }
        else {
            SceneLoader.LoadScene("LevelSelect", true);
        }
    }

    public void PingCollectDisp() {
        // UpdateCurrOrbCounters reassigns this from WinConController.CurrScoreDisp, so the
        // increment mainly moves the HUD bar and the ship flash at once.
        dispCurrOrbs++;
        UpdateHUDBar();

        if (shipFlasher != null) {
            shipFlasher.Flash(0.2f);
        }
    }

    public GameObject GetShip() {
        if (shipGO == null) return null;

        return shipGO;
    }

    public void OnStartPress() {
        if (!canInteract || !ValidPressState()) {
            return;
        }
        
        // press2Delegate is UpdateRise, so an accepted press moves the machine into the rise
        // state.
        updateDelegate = press2Delegate;
    }

    public void OnRelease() {
        if (!canInteract || !ValidPanState()) {
            return;
        }
        // A press held at least GlobalSettings.validPressTime counts as a breath and goes to hold;
        // a shorter press returns to start and undoes the glow and circle shown during rise.
        if (ValidReleaseInput()) {
            updateDelegate = release2Delegate;
        }
        else {
            updateDelegate = UpdateStart;

            //vanish the visual rise
            breathIndicator.ResetAnim();

            if (playerGlow != null) {
                playerGlow.FadeOut(0.5f);
            }

            if (playerCircle != null) {
                playerCircle.Reset();
            }
        }
    }

    protected bool ValidReleaseInput() {
        if (pressTime < GlobalSettings.validPressTime) return false;

        return true;
    }

    /// <summary>
    /// Starts the game
    /// </summary>
    protected void StartGame() {
        updateDelegate = UpdateStart;

        canInteract = true;

        // On a fresh start currOrbs and prevOrbs are both 0, so highestOrbInRound stays 0. The
        // first tier greater than 0 is 2, so the default table sets the first wave to 2 orbs.
        CalcNewOrbCount(0, 0);
        orbSpawner.StartSpawn(0);

        timesPressed = 0;

        UIController.SetButtonInteractable("Tap", false);
        UIController.SetButtonInteractable("PressHold", true);

        if (timerController != null) {
            timerController.SetStartTimer(true, true);
        }

        // Makes the player path lethal without pausing it during damage for this level.
        playerPather.lethalMode = true;
        playerPather.stopWhileDamaging = false;
    }

    void Start() {
        inputPressState = GameStates.START;
        inputPanState = GameStates.RISE;
        press2Delegate = UpdateRise;
        release2Delegate = UpdateHold;

        if (touchController != null) {
            touchController.AddPressDelegate(OnStartPress);
            touchController.AddReleaseDelegate(OnRelease);
        }

        InitDelegates();
        InitAddDelegates();

        // These chained delegates run apart from the state machine; the GUI text is added only
        // when the dev menu is on.
        updateDelegateNonState = UpdateCurrOrbCounters;
        updateDelegateNonState += UpdateObstacleSpawnCounter;

        if (GlobalSettings.enableDevMenu) {
            updateDelegateNonState += UpdateGUITexts;
        }

        // Nothing runs until StartGame assigns UpdateStart below.
        updateDelegate = null;

        canInteract = false;
        useCalibratedTime = false;

        if (!GlobalSettings.enableDevMenu && guiText != null) {
            guiText.gameObject.SetActive(false);
        }

        UpdateHUDBar();

        StartGame();

        // Each score display ping from WinConController moves the HUD bar and flashes the ship
        // through PingCollectDisp.
        WinConController.wcc.pingScoreDispDelegate += PingCollectDisp;
    }

    protected void OnEndGame() {
        //end screen handler
        endScreen.gameObject.SetActive(true);
        // Blocks further presses while the end screen is up; the timer is stopped as well.
        canInteract = false;

        if (timerController != null) {
            timerController.SetStartTimer(false, false);
        }

        SendAnalyticsViewOnStart.SendScreen("Popper Game Ended");
    }

    /// <summary>
    /// Initalizes the delegates so they have the same names as the WinConController (i.e., DelegateVoid)
    /// </summary>
    protected void InitAddDelegates() {
        //state == GameStates
        AddDelegateToStateUpdate(GameStates.START, MoveTimescaleZero);

        AddDelegateToStateStart(GameStates.RISE, DoStartPath);
        AddDelegateToStateUpdate(GameStates.RISE, MoveTimescaleSlow);

        AddDelegateToStateStart(GameStates.HOLD, playerPather.StopPath);

        AddDelegateToStateStart(GameStates.DROP, playerPather.Reset);
        AddDelegateToStateUpdate(GameStates.DROP, MoveTimescaleNormal);

        AddDelegateToStateUpdate(GameStates.LOWHOLD, MoveTimescaleNormal);
    }

    /// <summary>
    /// Inits the delegates
    /// </summary>
    protected void InitDelegates() {
        // Press states for start and held states
        inputPressState = GameStates.START;
        inputPanState = GameStates.RISE;
        press2Delegate = UpdateRise;
        release2Delegate = UpdateHold;

        int dInd;

        //START STATE
        dInd = (int)GameStates.START;
        stateStartDelegates[dInd] = OnStartPhase;
        stateCheckEndDelegates[dInd] = WaitPlayerInput;
        stateUpdateDelegates[dInd] = null;

        //RISE STATE
        dInd = (int)GameStates.RISE;
        stateStartDelegates[dInd] = OnRisePhase;
        stateStartDelegates[dInd] += ResetPressTime;
        stateCheckEndDelegates[dInd] = WaitPlayerInput;
        // The rise chain counts press time, enables the orb toucher after 0.5 s, keeps the
        // absorber aimed at the player, fades the glow, disables the toucher once timer reaches 0
        // and, past -0.6, prompts a release.
        stateUpdateDelegates[dInd] = IncrementPressTime;
        stateUpdateDelegates[dInd] += UpdatePlayerStartToucher;
        stateUpdateDelegates[dInd] += UpdatePlayerPos;
        stateUpdateDelegates[dInd] += UpdatePlayerGlowFade;
        stateUpdateDelegates[dInd] += UpdateDisableOrbOnRise;
        stateUpdateDelegates[dInd] += PromptRelease;

        //HOLD STATE
        dInd = (int)GameStates.HOLD;
        stateStartDelegates[dInd] = OnHoldPhase;
        // Hold, drop and low hold all end on CheckTimer, so they run on the timer, not on input.
        stateCheckEndDelegates[dInd] = CheckTimer;
        stateUpdateDelegates[dInd] = null;

        //DROP STATE
        dInd = (int)GameStates.DROP;
        stateStartDelegates[dInd] = OnDropPhase;
        stateCheckEndDelegates[dInd] = CheckTimer;
        stateUpdateDelegates[dInd] = null;

        //LOW HOLD STATE
        dInd = (int)GameStates.LOWHOLD;
        stateStartDelegates[dInd] = OnLowHoldPhase;
        stateCheckEndDelegates[dInd] = CheckTimer;
        stateUpdateDelegates[dInd] = UpdatePlayerFade;
    }

    /// <summary>
    /// The start phase of the game, waiting for player to start breathe
    /// </summary>
    protected void OnStartPhase() {
        breathIndicator.Reset();

        //handle end game
        if (playerCircle != null && playerCircle.GetIsIn()) {
            playerCircle.FadeOut(0.5f);
        }

        // The win check sits at the start of a breath, so a game that is already won ends here,
        // before the next press.
        if (WinConController.HasWin()) {
            OnEndGame();
        }

        // Sets the baseline for measuring this breath's orb gain in CalcNewOrbCount.
        prevOrbs = currOrbs;

        if (firstTap1 != null) {
            firstTap1.FadeIn(0.05f);
        }

        if (!hasPromptSpawned && prompt != null) {
            prompt.FadeIn(0.5f);
            hasPromptSpawned = true;
        }
    }

    /// <summary>
    /// The rise phase, the player pathes accordingly, timescale slowed accordingly
    /// </summary>
    protected void OnRisePhase() {
        if (hasPromptSpawned && prompt != null && prompt.GetIsIn()) {
            prompt.FadeOut(0.5f);
        }
        breathIndicator.StartRiseAnim(BreathingCalculator.GetInhaleDuration());

        orbAbsorber.OnStartHold();

        if (playerGlow != null) {
            playerGlow.FadeIn(0.5f);
        }
        if (playerCircle != null) {
            playerCircle.FadeIn(0.5f);
        }
        if (firstTap1 != null) {
            firstTap1.FadeOut(0.05f);
            // Clearing the reference makes the first-tap hint show only until the first rise;
            // OnStartPhase skips it afterwards.
            firstTap1 = null;
        }
        if (firstTap2 != null) {
            firstTap2.FadeIn(0.05f);
        }

        UIController.SetButtonInteractable("PressHold", false);
        if (playerGlow != null) {
            playerGlow.GetComponent<RotaterController>().StartRotate(60);
        }

        // Re-arms UpdatePlayerStartToucher so it fires once per rise.
        hasStartAbsorb = false;
    }

    /// <summary>
    /// Delegates for when we are in the Hold state
    /// </summary>
    protected void OnHoldPhase() {
        // Adds the held fraction of the inhale: holding 3 s of a 4 s inhale adds 0.75.
        BreathingCalculator.AddBreathStrength(pressTime / BreathingCalculator.GetInhaleDuration());
        breathIndicator.StartHold(timer);

        orbAbsorber.OnRelease();
        if (orbSpawner.killWhenSpawn) {
            orbSpawner.KillOrbs(false);
        }

        if (playerGlow != null && playerGlow.GetIsIn()) {
            playerGlow.FadeOut(0.5f);
            Animator anim = playerGlow.GetComponent<Animator>();
            if (anim != null) {
                anim.SetTrigger("Start");
            }
        }
        if (firstTap2 != null) {
            firstTap2.FadeOut(0.05f);
            firstTap2 = null;
        }
        // The rating comes from how much of the inhale duration was left unheld at release.
        int perf = PerfectRingController.EvalDoPerfect(BreathingCalculator.GetInhaleDuration() - pressTime);

        // perf is 0-based; a negative perf shows no feedback.
        if (perf >= 0 && perf < perfectFeedbackNew.Length) {
            perfectFeedbackNew[perf].TriggerStart();
        }

        if (promptReleaseGO != null && promptReleaseGO.GetIsIn()) {
            promptReleaseGO.FadeOut(0.5f);
        }
    }

    /// <summary>
    /// If we are releasing, the orbs are released and moved at the rate of still held breath
    /// </summary>
    protected void OnDropPhase() {
        breathIndicator.StartDrop(timer);

        // The timer value is passed on so the ship's movement follows the remaining breath time.
        orbSpawner.StartShip(timer);
    }

    /// <summary>
    /// If we complete the cycle, then we spawn in new orbs
    /// </summary>
    protected void OnLowHoldPhase() {
        //ANALYTICS
        SendAnalyticsViewOnStart.SendEvent("In-Game", "Full_Breath", false);
        SendAnalyticsViewOnStart.SendFullBreathPing();

        timesPressed++;

        breathIndicator.StartLowHold(timer);

        if (!WinConController.HasWin()) {
            CalcNewOrbCount(timer, timesPressed);
            orbSpawner.StartSpawn(timer);

            // From the fourth full breath on, obstacles spawn at most once per cooldown; with the
            // default interval of 2 the counter must drain for 2 scaled seconds first.
            if (obstacleSpawnCounter <= 0 && timesPressed > 3) {
                obstacleSpawnCounter = obstacleSpawnInterval;
                foreach (ObstacleSpawner spawner in obstacleSpawners) {
                    spawner.SpawnObstacles(-1);
                }
            }
        }
    }

    protected void UpdatePlayerPos() {
        orbAbsorber.SetTargetMove(playerPather.transform.position);
    }

    protected void UpdatePlayerStartToucher() {
        // Enables the toucher once per rise, after the press has lasted 0.5 s.
        if (pressTime < 0.5f) return;
        if (hasStartAbsorb) return;

        hasStartAbsorb = true;
        orbAbsorber.EnableToucher();

        if (playerGlow != null) {
            playerGlow.FadeIn(0.5f);
        }
    }

    protected void UpdatePlayerGlowFade() {
        if (timer <=0.5f && playerGlow != null) {
            playerGlow.GetComponent<RotaterController>().lerpToZero = true;
        }

        // GetIsIn keeps the fade and the "Start" trigger from repeating each frame after timer
        // passes 0.
        if (timer <=0f && playerGlow != null && playerGlow.GetIsIn()) {
            playerGlow.FadeOut(0.5f);
            Animator anim = playerGlow.GetComponent<Animator>();
            if (anim != null) {
                anim.SetTrigger("Start");
            }
        }
    }

    protected void UpdatePlayerFade() {
        // The fade length equals the 0.4 threshold, and GetIsIn makes it start only once.
        if (timer <= 0.4f && playerCircle != null && playerCircle.GetIsIn()) {
            playerCircle.FadeOut(0.4f);    
        }
    }


    protected void UpdateGUITexts() {
        if (guiText != null) {
            guiText.text = string.Format("Time held:  {0:F3} \nTimer: {1:F3}\nState: {2}\nHold Pos: {3}\nCalc time: {4:F3}\nCats Left: {5}",
                                         pressTime,
                                         timer,
                                         gameState,
                                         GlobalSettings.enemyHold,
                                         BreathingCalculator.GetInhaleDuration(),
                                         WinConController.GetScoreLeft());
        }
    }

    /// <summary>
    /// Takes the first orbspawnAmount tier strictly above the best round gain. A best of 5 gives 8.
    /// When no tier is higher, the last entry stays, so a capped best of 44 gives 44. An empty
    /// array gives 0.
    /// </summary>
    protected void CalcNewOrbCount(float time, int timesPressed) {
        if (orbspawnAmount == null) return;

        highestOrbInRound = Mathf.Max(highestOrbInRound, currOrbs - prevOrbs);

        int currOrbMax = orbSpawner.GetOrbNum();
        highestOrbInRound = Mathf.Min(highestOrbInRound, currOrbMax);

        int newMaxOrbSet = 0;

        for (int i = 0; i < orbspawnAmount.Length; i++) {
            newMaxOrbSet = orbspawnAmount[i];
            if (highestOrbInRound < newMaxOrbSet) break;
        }

        orbSpawner.SetOrbNum(newMaxOrbSet);
    }

    protected void UpdateDisableOrbOnRise() {
        if (timer <= 0) {
            orbAbsorber.DisableOrbToucher();
        }
    }

    protected void PromptRelease() {
        // Fades the release prompt in once timer drops to -0.6 or below, meaning the player has
        // held past the target.
        if (promptReleaseGO == null || promptReleaseGO.GetIsIn() || timer > -0.6f) return;

        promptReleaseGO.FadeIn(0.5f);
    }

    protected void UpdateHUDBar() {
        if (hudBar == null) return;

        Vector3 newScale = hudBar.transform.localScale;
        // The bar's x scale is the display win fraction, which fills from left to right as the
        // score grows.
        newScale.x = WinConController.GetWinFracDisp();
        hudBar.transform.localScale = newScale;
    }

    protected void DoStartPath() {
        playerPather.StartPath(timer);
    }

    protected void UpdateObstacleSpawnCounter() {
        // Stops counting once the value is at or below zero, so it may end slightly negative.
        if (obstacleSpawnCounter > 0) {
            obstacleSpawnCounter -= Time.deltaTime * GlobalSettings.moveTimescale;
        }
    }

    protected void UpdateCurrOrbCounters() {
        currOrbs = WinConController.CurrScore();
        dispCurrOrbs = WinConController.CurrScoreDisp();
    }
}

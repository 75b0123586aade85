/*
 * Runs one breathing round built around a spawned board and a finish line. Breath-phase callbacks
 * from the base class call shared helpers that reset the boat and finish line, start movement for
 * the chosen input type, tally the score when input ends and spawn the next board late in the low
 * hold. Fields carry state between phases: the board spawned during low hold is the one set moving
 * at rise and sent offscreen at hold. Update polls WinConController each frame to refresh the
 * score and multiplier texts.
 */
using UnityEngine;

public class ModuleFinishLine : ModuleBase {

    /// <summary>
    /// When set, background scrolling is held still at first activation and in Start, and a board
    /// spawned in that round moves to its origin almost at once (0.01) rather than over the
    /// remaining timer.
    /// </summary>
    public bool firstInhaleStatic = false;

    /// <summary>
    /// Applies only to FOLLOW and JOYSTICK: once the finish line reports reached during input, the
    /// boat, background and move timescale are stopped.
    /// </summary>
    public bool stopPlayerOnFinish;
	public PrefabSpawner obstacleSpawner;
    public PrefabSpawner windFlowSpawner;
    public AnimatorTriggerer inhaleClouds;
    public PlayerBoatMovement boat;
	public PlayerPathController pather;
    public FinishLine finishLine;
    public FadeMeInOut releasePrompt;
    public RouteMarker routeMarker;
    public GameObject pointsFx;
    public GameObject pointsFxEarly;
    public GameObject pointsFxLate;
    public NumberRunner textScoreTop;
    public UnityEngine.UI.Text textScore;
    public UnityEngine.UI.Text textMultiplier;
    /// <summary>
    /// The first entry whose turn equals moduleTurn is faded in while the module waits for input.
    /// </summary>
    public Prompts[] promptsAtTurn;
    public FadeMeInOut[] perfectFeedbackRings;
    public InLevelClaude claudeControl;
    public CloudsScroller cloudScroller;
    public DistanceCounter distanceCounter;
    public LastBestLine lastBestLine;

	/// <summary>
	/// Serializable so the prompt groups can be filled in from the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class Prompts
	{
		public FadeMeInOut[] prompts;
		public int turn;
	}

	public enum TYPE
	{
		FOLLOW,
		JOYSTICK,
		ROUTE,
		FLICK
	}

    /// <summary>
    /// Static, so it is shared by every instance; it picks the movement branch in InputStart,
    /// InputUpdate and PostInputStart.
    /// </summary>
    public static TYPE gameType = TYPE.FLICK;
    /// <summary>
    /// Static name of the last spawned board, used in analytics; while it is empty, OnPlayerDeath
    /// sends no event.
    /// </summary>
    public static string currBoardName = string.Empty;

    /// <summary>
    /// Decremented at each low hold; the base IsCompleted reports true at zero or below, which also
    /// blocks further spawns.
    /// </summary>
    public int roundsLeft = 3;
    protected int internalBRating;
    /// <summary>
    /// Starting these at -1 makes the first Update refresh the texts for any non-negative score.
    /// </summary>
    protected int currScore = -1;
    protected int currRealScore = -1;
    protected float currMultiplier = 1f;

    protected FadeMeInOut[] currPrompts;
    protected int currCollected = 0;
    protected int maxScore = 0;
    protected GameObject spawnedPickup;
    protected bool hasReachedFinish = false;
	/// <summary>
	/// Timer value captured at the start of a phase and used as the divisor in
	/// UpdateLowHoldScrollingSpd.
	/// </summary>
	protected float phaseTime = 0f;

    /// <summary>
    /// Set once a board spawns so UpdateSpawnNearEnd spawns at most once per round.
    /// </summary>
    public bool spawnFlag = false;
    /// <summary>
    /// UpdateSpawnNearEnd waits until GetTimer() drops to this value or below.
    /// </summary>
    protected float spawnTime = 0.2f;
    /// <summary>
    /// True when CalcSpawnTime finds the hold too short for the spawn, so the spawn is shifted and
    /// the board's arrival is delayed by the hold time.
    /// </summary>
    protected bool dropSpawn = false;
    protected float scrollSpdBase;
	protected float scrollSpdStart;
	protected float scrollSpdCurr;
	protected float scrollSpdLerpStart = 0f;

    protected int moduleTurn = 0;
    protected BoardSplineMover currBoard = null;

    protected bool hasLowholdBoatReset = false;
    protected float lowholdBoatResetTime = 0f;

    protected bool claudeMovedIn = false;
    protected float claudeMoveInTime = 0f;

    public override void OnPlayerDeath()
    {
        if (!string.IsNullOrEmpty(ModuleFinishLine.currBoardName))
            SendAnalyticsViewOnStart.SendEvent("In-Game", "DeathBoard", ModuleFinishLine.currBoardName, true);

        // Zero time, so the board leaves the screen at once.
        if (currBoard != null)
            currBoard.MoveToOffscreen(0f);

        // No breath starts after a death, so the best distance is saved here.
        if (distanceCounter != null)
            distanceCounter.SaveBest();
    }
	public override void ForceEnd()
	{
		TryDeactivate();
	}
	/// <summary>
	/// Unregisters OnPingScore, so pickups stop being counted after the module ends; it always
	/// reports success.
	/// </summary>
	public override bool TryDeactivate()
	{
        WinConController.RemovePingScoreDelegate(OnPingScore);
        SoundManager.StopExhale();

		return true;
	}
    public override void FirstActivate()
    {
        boat.OnHoldPhase();
        scrollSpdBase = scrollSpdCurr = scrollSpdStart = GlobalSettings.bgScrollSpeedDef;
        // Paired with the removal in TryDeactivate.
        WinConController.AddPingScoreDelegate(OnPingScore);

        if (firstInhaleStatic)
            GlobalSettings.bgMoving = false;
        else
            GlobalSettings.bgMoving = true;
    }
    public override bool IsCompleted()
	{
		if (roundsLeft <= 0)
			return true;

		return false;
	}

	public override void OnStartBegin()
	{
		WaitInputStart();
	}

	public override void OnRiseBegin()
	{
		InputStart();
        
        StartBoardMove();
    }

	public override void OnRiseUpdate()
	{
		InputUpdate();
	}

	public override void OnHoldBegin()
	{
        if (currBoard != null)
            currBoard.MoveToOffscreen(GetTimer());

		internalBRating = parentBController.breathRating;

		PostInputStart();
	}

    public override void OnDropBegin()
	{
		// The speed and timer are recorded before ResettingStart despawns everything and applies
		// the score buffer.
		InitExhaleScrollSpd();

		ResettingStart();

        boat.ResetStatus();
	}

	public override void OnDropUpdate()
	{
	}

    public override void OnLowHoldBegin()
	{
		// With the default of 3, the third low hold completes the module.
		roundsLeft--;

        if (finishLine != null)
        {
            finishLine.scrollingOut = false;
            finishLine.move = false;
            finishLine.Reposition(BreathingCalculator.GetInhaleDuration());
        }

        boat.Reset(GetTimer(), false);
        // If the spawn was shifted into the drop, the flag is kept so the board spawned there is
        // not spawned a second time.
        if (!dropSpawn) spawnFlag = false;
		hasReachedFinish = false;
        moduleTurn++;
    }

	public override void OnLowHoldUpdate()
	{
        UpdateSpawnNearEnd();
	}

    public void OnPingScore()
    {
        // Counts pickups since the last WaitInputStart, which sets this back to zero.
        currCollected++;
    }

    private void Start()
    {
        if (firstInhaleStatic)
            GlobalSettings.bgMoving = false;
    }

	/// <summary>
	/// Readies a round: the boat is stopped and reset at time 0, the finish line is reset and
	/// placed for the inhale but held still, the score texts are refreshed and the scroll speeds
	/// restart from the current background speed.
	/// </summary>
	protected void WaitInputStart()
	{
		boat.StopMovement();
		boat.Reset(0f, false);
		hasReachedFinish = false;

        if (routeMarker != null)
            routeMarker.Reset();

        if (finishLine != null)
        {
            finishLine.Reset();
            finishLine.Reposition(BreathingCalculator.GetInhaleDuration());
            finishLine.move = false;
        }

		if (textScoreTop != null)
		{
			textScoreTop.SetNum(WinConController.CurrScore());
		}

        if (textMultiplier != null)
        {
            currMultiplier = WinConController.Multiplier();
            textMultiplier.text = "x" + currMultiplier.ToString();
        }

        currCollected = 0;

        scrollSpdCurr = scrollSpdStart = GlobalSettings.bgScrollSpeed;

        // The previous turn's prompts fade out and are dropped before the lookup below, so only
        // one set shows at a time.
        if (currPrompts != null)
		{
			foreach (FadeMeInOut fmio in currPrompts)
				if (fmio != null)
					fmio.FadeOut(0.5f);

			currPrompts = null;
		}

		if (promptsAtTurn != null)
		{
			foreach (Prompts promp in promptsAtTurn)
			{
				// Only the first matching entry is used, even if several share a turn.
				if (moduleTurn == promp.turn)
				{
					currPrompts = promp.prompts;
					break;
				}
			}

			if (currPrompts != null)
			{
				foreach (FadeMeInOut fmio in currPrompts)
					if (fmio != null)
						fmio.FadeIn(0.5f);
			}
		}
	}

	/// <summary>
	/// ROUTE records the player's drawn route with its trail visible; the other types move the boat
	/// directly and hide the trail.
	/// </summary>
	protected void InputStart()
	{
		switch (gameType)
		{
		case TYPE.FOLLOW:
		case TYPE.JOYSTICK:
        case TYPE.FLICK:
                boat.StartMove(gameType, true);
                if (routeMarker != null)
                    routeMarker.EnableTrailRend(false);
			break;
		case TYPE.ROUTE:
			routeMarker.StartRecord();
                routeMarker.EnableTrailRend(true);
			break;
		}

        GlobalSettings.bgMoving = true;
		// The pather's collider stays off for the whole input phase.
		pather.GetComponent<Collider2D>().enabled = false;

        // While a boss is present, the finish line does not move and no breath timer starts.
        if (finishLine != null && !BossGiantHead.HasBoss())
        {
            finishLine.move = true;
            finishLine.StartBreathTimer(GetTimer());
        }

        // currPrompts is kept here, so the next WaitInputStart fades the same set out again before
        // clearing it.
        if (currPrompts != null)
		{
			foreach (FadeMeInOut fmio in currPrompts)
				if (fmio != null)
					fmio.FadeOut(0.5f);
		}
	}

	protected void InputUpdate()
	{
        // Mirrors the finish line's flag every frame; PostInputStart later uses it to award the
        // line's points.
        if (finishLine != null)
            hasReachedFinish = finishLine.reached;

        // The timescale is restored to 1 every frame, so the stop below lasts only while reached
        // stays true.
        GlobalSettings.moveTimescale = 1f;

        // Only FOLLOW and JOYSTICK steer toward the pressed position each frame; ROUTE and FLICK
        // do nothing here.
        switch (gameType)
		{
		case TYPE.FOLLOW:
		case TYPE.JOYSTICK:
			if (stopPlayerOnFinish && hasReachedFinish)
			{
				boat.StopMovement();
                GlobalSettings.bgMoving = false;
                GlobalSettings.moveTimescale = 0f;

                if (finishLine != null)
                    finishLine.move = false;
			}
			else
				boat.MoveToTarget(PlayerTouchController.GetPressedPos(), false);
			break;
		}

	}

	/// <summary>
	/// Ends input: ROUTE makes the boat follow the recorded route, the finish line stops, and the
	/// score screen and analytics receive this round's points.
	/// </summary>
	protected void PostInputStart()
	{
        GlobalSettings.bgMoving = true;

        switch (gameType)
		{
		case TYPE.FOLLOW:
		case TYPE.JOYSTICK:
            boat.OnHoldPhase();
			boat.StopMovement();
			break;
		case TYPE.ROUTE:
			routeMarker.StopRecord();
			boat.StartMove(routeMarker.GetRoute());
			break;
		}

        if (finishLine != null)
        {
            finishLine.move = false;
        }

		int finLinePts = 0;
		// The line's pickupValue counts only if the finish was reached during input.
		if (hasReachedFinish && finishLine != null)
			finLinePts = finishLine.pickupValue;

		// The buffer is read and reported before ResetScoreBuffer runs at the end.
		int scoreNum = WinConController.CurrScoreBuffer();

        // Display time is the remaining timer plus the inhale duration; for example, 2 s left with
        // a 4 s inhale gives 6.
        InterbreathCoinOnly.S_InitScoreScreen(GetTimer() + BreathingCalculator.GetInhaleDuration(), finLinePts, scoreNum, maxScore);

        SendAnalyticsViewOnStart.SendEvent("In-Game", "BoardPoints " + ModuleFinishLine.currBoardName, string.Format("{0}/{1}", WinConController.ScoreThisRound(), maxScore), true);

        WinConController.ResetScoreBuffer();
	}

	protected void ResettingStart()
	{
		Despawner.DespawnAll(-1f);
        GlobalSettings.bgMoving = true;

        // The buffered score is applied only when the controller says the buffer is in use.
        if (WinConController.IsUseScoreBuffer())
            WinConController.ApplyScoreBuffer(true);

        if (finishLine != null && !BossGiantHead.HasBoss())
        {
            finishLine.move = true;
            finishLine.scrollingOut = true;
        }
	}

	protected void Update()
	{
		if (currScore != WinConController.CurrScoreBuffer())
		{
			currScore = WinConController.CurrScoreBuffer();
			textScore.text = currScore.ToString();
		}

        if (currMultiplier != WinConController.Multiplier())
        {
            currMultiplier = WinConController.Multiplier();
            textMultiplier.text = "x" + currMultiplier.ToString();
        }

        // The animated top score does not update during DROP, when ResettingStart applies the
        // buffer, so that change appears only after the phase ends.
        if (currRealScore != WinConController.CurrScore() && parentBController.State() != BreathController.GameStates.DROP)
        {
            currRealScore = WinConController.CurrScore();
            textScoreTop.RunNum(currRealScore, 0.5f);
        }
    }

	protected void UpdateFollowRoute()
	{
	}

	protected void UpdateSpawnNearEnd()
	{
		// Spawns only once per round, only after the timer falls to spawnTime, and never after the
		// module is complete.
		if (spawnFlag || GetTimer() > spawnTime || IsCompleted())
			return;

		spawnFlag = true;
		GameObject[] spawnedList = obstacleSpawner.SpawnObstacles(-1);
		if (spawnedList != null && spawnedList.Length > 0)
		{
			// The first spawned object supplies both the target score and the board.
			if (spawnedList[0].GetComponent<BoardData>() != null)
				maxScore = spawnedList[0].GetComponent<BoardData>().targetScore;

            currBoard = spawnedList[0].GetComponent<BoardSplineMover>();
            if (currBoard != null)
            {
                // Static first inhale arrives almost at once; a normal spawn arrives as the
                // current timer runs out; a drop spawn adds the hold time. For example, a timer of
                // 0.2, an inhale of 4 and a fraction of 0.5 give 0.2 + 2 = 2.2.
                if (firstInhaleStatic)
                    currBoard.MoveToOrigin(0.01f, 0f);
                else if (!dropSpawn)
                    currBoard.MoveToOrigin(GetTimer(), 0f);
                else
                    currBoard.MoveToOrigin(GetTimer() + parentBController.inhaleDuration * parentBController.holdTimeFraction, 0f);

                if (lastBestLine != null)
                    lastBestLine.CheckBestInRange(currBoard.transform);

                ModuleFinishLine.currBoardName = currBoard.name;

                // The base speed never falls below the default, even for a slow board.
                scrollSpdBase = Mathf.Max(GlobalSettings.bgScrollSpeedDef, BoardSplineMover.GetAverageYSpeed());
            }

            parentBController.guiExtraTxt = spawnedList[0].name; // Board name
        }
	}

	protected void InitExhaleScrollSpd()
	{
		scrollSpdLerpStart = scrollSpdCurr = GlobalSettings.bgScrollSpeed;
		phaseTime = GetTimer();
		// A zero timer is replaced by 0.1 so the lerp fraction in UpdateLowHoldScrollingSpd does
		// not divide by zero.
		if (phaseTime == 0f) phaseTime = 0.1f;
	}

	protected void UpdateExhaleScrollingSpd()
	{
		float temp = Mathf.Max(0f, GetTimer());
		GlobalSettings.bgScrollSpeed = scrollSpdCurr;
	}

	protected void InitLowHoldScrollSpd()
	{
		phaseTime = GetTimer();
        spawnTime = 0.2f;

		scrollSpdLerpStart = GlobalSettings.bgScrollSpeed = scrollSpdCurr;
		// Rate of speed change: the gap between the start speed and the current speed, divided by
		// the phase length.
		float sSpd = Mathf.Abs(scrollSpdStart - GlobalSettings.bgScrollSpeed) / phaseTime; // m/s

		float vEnd = 19.2f - scrollSpdStart * 0.5f;

		// Solves -sSpd·t² - 2·scrollSpdStart·t + 2·vEnd = 0 for t, taking the minus root.
		float tSol = SolveForX(-sSpd, -2f * scrollSpdStart, 2f * vEnd);
        spawnTime = tSol;
		// If that time runs past the phase, it is clamped to phaseTime, the rate is solved again
		// for that time, and the current speed is reset to start + rate × phaseTime.
		if (spawnTime > phaseTime)
		{
			spawnTime = phaseTime;
			tSol = phaseTime;
			sSpd = -SolveForX(tSol * tSol, -2f * scrollSpdStart * tSol + 2f * vEnd, 0f);
			scrollSpdLerpStart = GlobalSettings.bgScrollSpeed = scrollSpdStart + sSpd * phaseTime;
		}
	}

    protected void CalcSpawnTime(bool exhale = false)
    {
        float holdTime = 1f;
        if (exhale)
            holdTime = parentBController.inhaleDuration * parentBController.holdTimeFraction;
        else
            holdTime = parentBController.GetPressTime() * parentBController.lowHoldTimeFraction;

        // For example, a scroll speed of 4.8 gives 4; with a hold of 1.5, the spawn moves to 2.5,
        // dropSpawn is set, and the result is capped at the current timer.
        spawnTime = (19.2f) / GlobalSettings.bgScrollSpeed;

        dropSpawn = false;
        if (holdTime < spawnTime)
        {
            spawnTime -= holdTime;
            dropSpawn = true;
            spawnFlag = false;
            if (spawnTime > GetTimer())
                spawnTime = GetTimer();
        }
    }

	/// <summary>
	/// The quadratic formula, returning the minus root unless getPlus is set; a negative
	/// discriminant makes Mathf.Sqrt return NaN, which carries through to the result.
	/// </summary>
	protected float SolveForX(float a, float b, float c, bool getPlus = false)
	{
		float plus = Mathf.Sqrt(b*b - 4f* a * c);

		if (getPlus)
			return (-b + plus)/(2f * a);

		return (-b - plus)/(2f * a);
	}

	protected void UpdateLowHoldScrollingSpd()
	{
		float timeLeft = Mathf.Max(0f, GetTimer());
		// Eases from the lerp start back to the start speed as the timer runs down; with phaseTime
		// 4 and 1 s left, it is 0.75 of the way.
		scrollSpdCurr = Mathf.Lerp(scrollSpdLerpStart, scrollSpdStart, 1f - timeLeft / phaseTime);
		GlobalSettings.bgScrollSpeed = scrollSpdCurr;
	}

	protected void DoCoinScatter()
	{
        GameObject[] scoreExSymbols = ExhaleScoreScreen.GetSymbolPrefabs();
        if (scoreExSymbols != null)
        {
            GameObject newInst;
            CoinScatter cScatter;

            foreach (GameObject go in scoreExSymbols)
            {
                // One instance is made at the boat per symbol prefab, and CoinScatter is added to
                // it if the prefab lacks one.
                newInst = (GameObject)Instantiate(go, boat.transform.position, go.transform.rotation);

                cScatter = newInst.GetComponent<CoinScatter>();
                if (cScatter == null)
                    cScatter = newInst.AddComponent<CoinScatter>();

                cScatter.Scatter();
            }
        }
    }

    protected void UpdateBoardMove()
    {
        if (currBoard == null)
            return;

        // Elapsed share of the timer; with a start of 5 and 2 s left, the board sits at 0.6 along
        // its spline.
        currBoard.MoveToSplineFrac(1f - GetTimer() / GetStartTimer());
    }

    protected void StartBoardMove()
    {
        if (currBoard == null)
            return;

        currBoard.StartBoardMove(GetTimer(), GetStartTimer());
    }

    protected void DespawnPickupTimer()
    {
        // Pickups are kept until the timer goes below the negative perfect threshold, unless the
        // finish was already reached.
        if (GetTimer() > -GlobalSettings.b_perfectThreshold && !hasReachedFinish)
            return;

        DespawnPickups();
    }

    protected void DespawnPickups()
    {
        if (SimplePickup.GetListCount() > 0)
        {
            SimplePickup[] pToDespawn = SimplePickup.GetList();
            GameObject explosionBad = boat.explosionBad;
            foreach (SimplePickup p in pToDespawn)
            {
                // Each remaining pickup is replaced by the boat's bad-explosion effect.
                Instantiate(explosionBad, p.transform.position, explosionBad.transform.rotation);
                p.DoDespawn();
            }
        }
    }

    protected void InitLowholdBoatReset()
    {
        // Half the timer, but never under 0.5: 3 gives 1.5, and 0.6 gives 0.5.
        lowholdBoatResetTime = Mathf.Max(0.5f, 0.5f * GetTimer());
        hasLowholdBoatReset = false;
    }

    protected void UpdateDoLowHoldBoatReset()
    {
        // One-shot per low hold, re-armed by InitLowholdBoatReset.
        if (hasLowholdBoatReset || GetTimer() > lowholdBoatResetTime)
            return;

        hasLowholdBoatReset = true;
        boat.Reset(GetTimer(), false);
    }

    protected void InitClaudeMoveIn()
    {
        // At 70% of the timer; for example, 4 s gives 2.8.
        claudeMoveInTime = 0.7f * GetTimer();
        claudeMovedIn = false;
    }

    protected void UpdateClaudeMoveIn()
    {
        if (claudeMovedIn || GetTimer() > claudeMoveInTime)
            return;

        claudeMovedIn = true;

        // Skipped when the boat has no health left, but still marked done.
        if (claudeControl != null && boat.GetHealth() > 0)
            claudeControl.MoveInhale(GetTimer());
    }
}

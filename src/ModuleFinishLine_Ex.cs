/*
 * Reorders the base module's phases for a runner-style breath. The inhale (rise) resets the boat,
 * scroll and finish line, and the hold places the finish line and spawns the next board. The wait
 * before the drop readies input, the drop is the player's input phase with board movement and
 * distance counting, and the low hold scores the round and sends the board offscreen. Completion
 * depends on the number of obstacle prefabs instead of roundsLeft, unless infinite-runner mode is
 * on.
 */
using UnityEngine;

public class ModuleFinishLine_Ex : ModuleFinishLine {

    public bool infiniteRunnerMode = false;

    protected float boatResetTime = 0f;
    protected float halfTime = 0f;

    public override bool IsCompleted()
    {
        // With 5 prefabs, the module completes after the fifth low hold raises moduleTurn to 5; in
        // infinite-runner mode it never completes.
        if (!infiniteRunnerMode && obstacleSpawner.prefabs.Length <= moduleTurn)
            return true;

        return false;
    }

    public override void OnRiseBegin()
    {
        if (moduleTurn == 0 && !firstInhaleStatic)
        {
            // On the first turn the boat is reset at once, unless the first inhale is static.
            boat.Reset(GetTimer(), true);
        }

        InitExhaleScrollSpd();

        ResettingStart();

        // One second above the current timer, so UpdateSpawnNearEnd's time check passes while the
        // timer stays below it.
        spawnTime = GetTimer() + 1f;
        if (dropSpawn && moduleTurn > 0)
        {
            // Only after a turn whose board was spawned late is the boat reset here.
            boat.Reset(GetTimer(), true);
        }
        dropSpawn = false;

        if (firstInhaleStatic)
            GlobalSettings.bgMoving = false;
        else if (inhaleClouds != null)
            inhaleClouds.TriggerStart();

        if (claudeControl != null)
            claudeControl.StartInhale(GetTimer() - 0.4f);

        if (cloudScroller != null)
            cloudScroller.StartScroll(GetTimer());

        // Half the rise timer, counted down by UpdateCheckBoatReset.
        boatResetTime = GetTimer() * 0.5f;

        SoundManager.PlayInhale();
    }

    public override void OnRiseUpdate()
    {
        if (dropSpawn)
            UpdateSpawnNearEnd();

        UpdateCheckBoatReset();
    }

    public override void OnHoldBegin()
    {
        if (finishLine != null)
        {
            finishLine.scrollingOut = false;
            finishLine.move = false;
            // The line is placed for the coming drop rather than for the inhale, as in the base
            // class.
            finishLine.Reposition(parentBController.DropTime());
        }

        InitLowholdBoatReset();
        if (!dropSpawn)
            spawnFlag = false;

        hasReachedFinish = false;

        if (claudeControl != null)
            claudeControl.MoveExhale(GetTimer());

        halfTime = GetTimer() * 0.5f;

        SoundManager.StopInhale();
    }

    public override void OnHoldUpdate()
    {
        UpdateSpawnNearEnd();

        UpdateDoLowHoldBoatReset();

        UpdateHoldHalfTime();
    }

    public override void OnWaitDropBegin()
    {
        // Cleared here, so a static first inhale affects only the first round.
        firstInhaleStatic = false;
        WaitInputStart();

        if (finishLine != null)
            finishLine.Reposition(parentBController.DropTime());

        if (windFlowSpawner != null)
            windFlowSpawner.StopStaggeredSpawn();

        TemplatePrefabReplacer.currBreathFrac = 0f;
    }

    public override void OnWaitDropUpdate()
    {
        // The board waits where it came in, as the finish line does, until the press starts the
        // exhale and StartBoardMove sets it going.
        if (currBoard != null && currBoard.GetComponent<Rigidbody2D>() != null)
            currBoard.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    public override void OnDropBegin()
    {
        InputStart();

        if (windFlowSpawner != null)
            windFlowSpawner.DoStaggeredSpawn(Random.Range(2, 4), GetTimer());

        if (finishLine != null)
            finishLine.Reposition(GetTimer());

        if (distanceCounter != null)
            distanceCounter.StartCount();

        if (claudeControl != null)
            claudeControl.StartExhale(GetTimer());

        // With a boss present, the finish line is parked 13 units below the origin.
        if (BossGiantHead.HasBoss() && finishLine != null)
            finishLine.transform.position = Vector3.down * 13f;

        SoundManager.PlayExhale();

        StartBoardMove();
        // Set after the board starts moving and also stored as the lerp start used by
        // ScrollSpeedToNormal.
        scrollSpdLerpStart = GlobalSettings.bgScrollSpeed = BoardSplineMover.GetAverageYSpeed();
    }

    public override void OnDropUpdate()
    {
        InputUpdate();

        // Rises from 0 to 1 across the drop and is reset to 0 at low hold and wait-drop.
        TemplatePrefabReplacer.currBreathFrac = 1f - GetTimer() / GetStartTimer();
    }

    public override void OnLowHoldBegin()
    {
        // Incremented before analytics, so the first round is reported as 1.
        moduleTurn++;

        roundsLeft--;
        internalBRating = parentBController.breathRating;

        if (currBoard != null)
            currBoard.MoveToOffscreen(GetTimer());

        PostInputStart();

        if (windFlowSpawner != null)
            windFlowSpawner.StopStaggeredSpawn();

        TemplatePrefabReplacer.currBreathFrac = 0f;

        boat.StartMove(ModuleFinishLine.gameType, false);
        if (finishLine != null)
        {
            finishLine.move = true;
        }

        InitClaudeMoveIn();

        halfTime = GetTimer() * 0.5f;
        SoundManager.StopExhale();

        if (!string.IsNullOrEmpty(eventAct))
            SendAnalyticsViewOnStart.SendEvent("In-Game", eventAct, (long)moduleTurn);
    }

    public override void OnLowHoldUpdate()
    {
        InputUpdate();
        UpdateClaudeMoveIn();
        UpdateLowHoldHalfTime();
    }

    public override void OnStartBegin()
    {
        boat.StopMovement();

        if (distanceCounter != null)
            distanceCounter.StopCount();

        if (distanceCounter != null)
            distanceCounter.SaveBest();

        if (finishLine != null)
            finishLine.move = false;
    }
    
	/// <summary>
	/// Like the base Update, but it tolerates missing texts and holds the top score during RISE
	/// instead of DROP.
	/// </summary>
	protected void Update()
	{
		if (currScore != WinConController.CurrScoreBuffer ())
		{
			currScore = WinConController.CurrScoreBuffer ();
			textScore.text = currScore.ToString ();
		}

		if (currMultiplier != WinConController.Multiplier())
		{
			currMultiplier = WinConController.Multiplier();
			if (textMultiplier != null)
				textMultiplier.text = "x" + currMultiplier.ToString();
		}

        if (parentBController != null && currRealScore != WinConController.CurrScore() && parentBController.State() != BreathController.GameStates.RISE)
        {
            currRealScore = WinConController.CurrScore();
            if (textScoreTop != null)
                textScoreTop.RunNum(currRealScore, 0.5f);
        }
    }

    protected void ScrollSpeedToNormal()
    {
        float timeLeft = Mathf.Max(0f, GetTimer());
        float elapsedFrac = 1f - timeLeft / GetStartTimer();

        // The squared fraction eases in: at half elapsed, speed is a quarter of the way to the
        // base.
        scrollSpdCurr = Mathf.Lerp(scrollSpdLerpStart, scrollSpdBase, elapsedFrac * elapsedFrac);
        GlobalSettings.bgScrollSpeed = scrollSpdCurr;
    }

    protected void UpdateCheckBoatReset()
    {
        // A value of zero or below means disarmed, so the reset fires once per arming.
        if (boatResetTime <= 0f)
            return;

        boatResetTime -= Time.deltaTime;
        if (boatResetTime <= 0f)
            boat.ResetStatus();
    }

    protected void UpdateHoldHalfTime()
    {
        // Counts down once; -1 marks the half point as passed.
        if (halfTime < 0f)
            return;

        halfTime -= Time.deltaTime;
        if (halfTime <= 0f)
            halfTime = -1f;
    }

    protected void UpdateLowHoldHalfTime()
    {
        if (halfTime < 0f)
            return;

        halfTime -= Time.deltaTime;
        if (halfTime <= 0f)
            halfTime = -1f;
    }
}

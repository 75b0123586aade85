/*
 * Runs a breath-timed game level by filling the inherited per-state start, update and end-check
 * delegate tables, indexed by GameStates, for the cycle COUNTDOWN, START, RISE, HOLD, WAITDROP,
 * DROP, LOWHOLD and END. Touch press and release swap updateDelegate to press2Delegate,
 * release2Delegate or releaseFail2Delegate, so player input moves the cycle forward. Every state's
 * start and update handlers also pass on to each module in activeModules. At LOWHOLD start the
 * code checks whether the current module is finished and adds the next one from gameModules. A
 * game ends through OnEndGame when all modules are complete, or through OnDeadGame when health
 * reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class LvlCombinationBController : BreathController
{
	/// <summary>
	/// Static, so its value is shared by every instance; InitDelegates sets it back to false, and
	/// while it is false a failed release also fades BIBG out.
	/// </summary>
	public static bool isExhaleMode = false;
	/// <summary>
	/// When set, releases are ignored, START and RISE end on CheckTimer instead of WaitPlayerInput,
	/// and breath strength is not recorded; InitDefaultDelegates reads it, so it must be set before
	/// StartGame.
	/// </summary>
	public bool autoBreath;

	public bool doFeedbackRing = true;
	
	/// <summary>
	/// Cleared the first time a death is detected, so CheckDie and CheckDieTimer start the death
	/// handling only once per game.
	/// </summary>
	public bool doCheckDie = true;
	public bool autoStart = true;

	public string guiExtraTxt = string.Empty;

	public PlayerTouchController touchController;

	/// <summary>
	/// Ordered list of modules; ModuleCheckCompleteds goes through it one index at a time, starting
	/// from the moduleId given to StartGame.
	/// </summary>
	public ModuleBase[] gameModules;

	public GameObject playerBoat;
	public PlayerPathController playerPather;
	public PlayerDamagerController pdc;

	public PlayerController breathIndicator;
	public FadeMeInOut BIBG;
	public UnityEngine.UI.Text countdownText;

	public GUIText guitText;
	public GUIText hitsText;
	public FadeMeInOut releasePrompt;

	public AnimatorTriggerer[] perfectFeedbackNew;
	public FadeMeInOut[] perfectFeedbackRings;

	public FadeMeInOut endScreen;

	public AnimatorTriggerer fingerTap;

	/// <summary>
	/// Gate for both touch handlers; it is switched off by every end or death path.
	/// </summary>
	public bool canInteract;
	public float inhaleDuration;
	public float targetPlayTime = 60f;

	/// <summary>
	/// World y that the boat lerps toward in the boat position updates.
	/// </summary>
	protected float boatTopScreenY = 9f;

	/// <summary>
	/// Captured in Start after an automatic StartGame, and used as the y start point of the lerp.
	/// </summary>
	protected Vector3 boatStartPos;

	/// <summary>
	/// Modules currently receiving phase callbacks; a completed module stays here until its
	/// TryDeactivate succeeds at a later START.
	/// </summary>
	protected List<ModuleBase> activeModules;
	/// <summary>
	/// -1 means no module has been started yet.
	/// </summary>
	protected int currModuleIdx = -1;

	protected float currentPlayTime;

	protected int timesPressed;
	protected bool modulesCompleted;
	/// <summary>
	/// Last whole second shown by DoCountdownText, so the text is only rewritten when the second
	/// changes.
	/// </summary>
	protected int currCountdown = -1;
	protected float deathTimer = 1.5f;
	/// <summary>
	/// Any non-negative value makes ModuleCheckCompleteds hand off to ForceModuleStart instead of
	/// the normal advance.
	/// </summary>
	protected int forceNextModule = -1;

	public void OnEndYes()
	{
		// Restarts by reloading the currently loaded scene.
		Application.LoadLevel(Application.loadedLevel);
	}

	public void OnEndNo()
	{
		SceneLoader.LoadScene("LevelSelect", true);
	}

	public void OnPressPlayer()
	{
		if (!canInteract || !ValidPressState())
		{
			return;
		}

		// press2Delegate defaults to UpdateRise, so a valid press turns the next update into the
		// rise phase.
		updateDelegate = press2Delegate;
	}

	public void OnReleasePlayer()
	{
		// In auto-breath mode the cycle advances by timers alone, so a real release must not
		// change updateDelegate.
		if(autoBreath)
		{
			return;
		}
		if (!canInteract || !ValidPanState())
		{
			return;
		}
		// A valid release moves on to the hold update; an invalid one switches to the fail update
		// and resets the breath indicator animation.
		if (ValidReleaseInput())
		{
			updateDelegate = release2Delegate;
			if (releasePrompt != null)
			{
				releasePrompt.FadeOut(0.5f);
			}
		}
		else
		{
			updateDelegate = releaseFail2Delegate;
			breathIndicator.ResetAnim();
			if (!isExhaleMode)
				BIBG.FadeOut(0.5f);
		}
	}

	public int GetTimesPressed()
	{
		return timesPressed;
	}

	/// <summary>
	/// Clearing updateDelegate halts the state update until something assigns it again; the exhale
	/// sound is stopped with it.
	/// </summary>
	public void UnhookUpdateDelegate()
	{
		updateDelegate = null;
		SoundManager.StopExhale();
	}

	/// <summary>
	/// Ends the game without showing the end screen.
	/// </summary>
	public void ForceEndGame()
	{
		OnDeadGame(false);
	}

	/// <summary>
	/// Both conditions must hold; for example, with a validPressTime of 0.5 a press held for 0.3
	/// seconds fails even if every module would accept it.
	/// </summary>
	protected bool ValidReleaseInput()
	{
		if (pressTime < GlobalSettings.validPressTime)
		{
			return false;
		}

		if (!ModuleIsValidRelease())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Module 0 is the normal full run; higher ids are treated as practice mode.
	/// </summary>
	public virtual void StartGame()
	{
		StartGame(0);
	}

	public void StartGame(int moduleId)
	{
		EnemyController.s_quickLaserMode = false;
		gameState = GameStates.READY;
		EnemyController.s_waitForDespawn = true;

		playerPather.lethalMode = false;
		playerPather.stopWhileDamaging = false;

		useCalibratedTime = false;
		// InitDefaultDelegates assigns table entries with =, which would discard anything added
		// earlier, so it has to run before InitDelegates.
		InitDefaultDelegates();
		InitDelegates();

		PlayerController.S_Reset();

		// Every game opens with the countdown update.
		updateDelegate = UpdateCountDown;

		canInteract = true;

		if(activeModules == null)
		{
			activeModules = new List<ModuleBase>();
		}

		// Every module gets Init, including ones that will only become active later.
		foreach(ModuleBase newModule in gameModules)
		{
			newModule.Init(this);
		}

		// An out-of-range id falls back to 0. For example, id 5 with three modules starts module 0
		// and is reported as a normal start. With an empty gameModules array no module is
		// activated.
		if(moduleId >= gameModules.Length)
		{
			moduleId = 0;
		}

		if(gameModules.Length > moduleId)
		{
			currModuleIdx = moduleId;
			gameModules[currModuleIdx].FirstActivate();

			if (activeModules == null)
			{
				activeModules = new List<ModuleBase>();
			}
			else
				activeModules.Clear();

			activeModules.Add(gameModules[currModuleIdx]);
		}

		// A moduleId above 0 is reported as practice, and the game-start counter is not
		// incremented.
		if (moduleId > 0)
		{
			SendAnalyticsViewOnStart.SendScreen("PracticeMode Begins");
		}
		else
		{
			SendAnalyticsViewOnStart.SendScreen(Application.loadedLevelName + " Begins");
		
			int gamesStarted = SessionDataManager.PingStartGame();
			SendAnalyticsViewOnStart.SendEvent("In-Game", "GameStartCounter", gamesStarted);
		}

		inhaleDuration = BreathingCalculator.GetInhaleDuration();

		// tracking data
		SessionDataManager.MarkGameStart();
		WinConController.Reset();

		if(countdownText != null)
		{
			countdownText.gameObject.SetActive(true);
		}

		// Clears anything left over from an earlier run.
		Despawner.DespawnAll(1f);
	}

	/// <summary>
	/// Adds level handlers on top of the defaults. Within a state, ModulesPhaseStart is registered
	/// before ModuleDeactivateCompleted at START and before ModuleCheckCompleteds at LOWHOLD. The
	/// damager is switched on at RISE and off at START and HOLD.
	/// </summary>
	protected virtual void InitDelegates()
	{

		isExhaleMode = false;

		AddDelegateToStateStart(GameStates.START, pdc.SetActiveFalse);
		AddDelegateToStateUpdate(GameStates.START, MoveTimescaleZero);

		AddDelegateToStateStart(GameStates.RISE, DoStartPath);
		AddDelegateToStateStart(GameStates.RISE, ResetPressTime);
		AddDelegateToStateStart(GameStates.RISE, pdc.SetActiveTrue);
		AddDelegateToStateUpdate(GameStates.RISE, IncrementPressTime);
		AddDelegateToStateUpdate(GameStates.RISE, UpdateDisableDamager);
		AddDelegateToStateUpdate(GameStates.RISE, UpdateReleasePrompt);

		AddDelegateToStateStart(GameStates.HOLD, pdc.SetActiveFalse);
		AddDelegateToStateStart(GameStates.HOLD, playerPather.StopPath);

		AddDelegateToStateStart(GameStates.DROP, playerPather.Reset);

		AddDelegateToStateStart(GameStates.START, ModulesPhaseStart);
		AddDelegateToStateStart(GameStates.START, ModuleDeactivateCompleted);

		AddDelegateToStateUpdate(GameStates.START, ModulesPhaseUpdate);

		AddDelegateToStateStart(GameStates.RISE, ModulesPhaseStart);
		AddDelegateToStateUpdate(GameStates.RISE, ModulesPhaseUpdate);

		AddDelegateToStateStart(GameStates.HOLD, ModulesPhaseStart);
		AddDelegateToStateUpdate(GameStates.HOLD, ModulesPhaseUpdate);

		AddDelegateToStateStart(GameStates.WAITDROP, ModulesPhaseStart);
		AddDelegateToStateUpdate(GameStates.WAITDROP, ModulesPhaseUpdate);

		AddDelegateToStateStart(GameStates.DROP, ModulesPhaseStart);
		AddDelegateToStateUpdate(GameStates.DROP, ModulesPhaseUpdate);

		AddDelegateToStateStart(GameStates.LOWHOLD, ModulesPhaseStart);
		AddDelegateToStateStart(GameStates.LOWHOLD, ModuleCheckCompleteds);

		AddDelegateToStateUpdate(GameStates.LOWHOLD, ModulesPhaseUpdate);
	}

	protected virtual void InitDefaultDelegates()
	{
		// Presses are accepted only in START and releases (pan) only in RISE, as checked by
		// ValidPressState and ValidPanState.
		inputPressState = GameStates.START;
		inputPanState = GameStates.RISE;

		press2Delegate = UpdateRise;
		release2Delegate = UpdateHold;

		// The enum value is cast to an int to index the delegate arrays.
		int stateIterator = (int)GameStates.START;

		stateStartDelegates[stateIterator] = SetEnemyHoldTrue;
		stateStartDelegates[stateIterator] += OnStartPhase;
		stateStartDelegates[stateIterator] += CheckEndGame;

		stateIterator = (int)GameStates.RISE;

		stateStartDelegates[stateIterator] = OnRiseStart;
		stateStartDelegates[stateIterator] += SetEnemyHoldFalse;

		stateIterator = (int)GameStates.HOLD;

		stateStartDelegates[stateIterator] = OnHoldStart;
		stateStartDelegates[stateIterator] += PostInputCalculations;

		stateIterator = (int)GameStates.DROP;

		stateStartDelegates[stateIterator] = OnDropStart;
		stateStartDelegates[stateIterator] += TryVibrate;

		stateIterator = (int)GameStates.LOWHOLD;

		stateStartDelegates[stateIterator] = CheckDie;
		stateStartDelegates[stateIterator] += OnLowHoldStart;
		stateStartDelegates[stateIterator] += SetEnemyHoldFalse;
			
		//--------state end delegates

		stateIterator = (int)GameStates.COUNTDOWN;

		// The countdown ends by timer and redraws the countdown text every frame.
		stateCheckEndDelegates[stateIterator] = CheckTimer;
		stateUpdateDelegates[stateIterator] = DoCountdownText;

		stateIterator = (int)GameStates.START;

		// With manual breathing, START and RISE end only through player input; all later states
		// except END end on their timers.
		if (!autoBreath)
		{
			stateCheckEndDelegates[stateIterator] = WaitPlayerInput;
		}
		else
		{
			stateCheckEndDelegates[stateIterator] = CheckTimer;
		}

		stateIterator = (int)GameStates.RISE;

		if (!autoBreath)
		{
			stateCheckEndDelegates[stateIterator] = WaitPlayerInput;
		}
		else
		{
			stateCheckEndDelegates[stateIterator] = CheckTimer;
		}

		stateIterator = (int)GameStates.HOLD;

		stateCheckEndDelegates[stateIterator] = CheckTimer;

		stateIterator = (int)GameStates.WAITDROP;

		stateCheckEndDelegates[stateIterator] = CheckTimer;

		stateIterator = (int)GameStates.DROP;

		stateCheckEndDelegates[stateIterator] = CheckTimer;

		stateIterator = (int)GameStates.LOWHOLD;

		stateCheckEndDelegates[stateIterator] = CheckTimer;

		stateIterator = (int)GameStates.END;

		// END has no end check, so the cycle stays there.
		stateCheckEndDelegates[stateIterator] = null;

		//----------state update delegates
		stateIterator = (int)GameStates.RISE;
		// Time runs slow during rise and hold and normal for the rest of the cycle.
		stateUpdateDelegates[stateIterator] = MoveTimescaleSlow;

		stateIterator = (int)GameStates.HOLD;

		stateUpdateDelegates[stateIterator] = MoveTimescaleSlow;

		stateIterator = (int)GameStates.WAITDROP;

		stateUpdateDelegates[stateIterator] = MoveTimescaleNormal;

		stateIterator = (int)GameStates.DROP;

		stateUpdateDelegates[stateIterator] = MoveTimescaleNormal;

		stateIterator = (int)GameStates.LOWHOLD;

		stateUpdateDelegates[stateIterator] = MoveTimescaleNormal;

		stateIterator = (int)GameStates.END;

		stateUpdateDelegates[stateIterator] = MoveTimescaleNormal;
	}

	void Start()
	{
		// This non-state update keeps counting play time no matter which state is active.
		updateDelegateNonState = UpdatePlayTime;

		if (GlobalSettings.enableDevMenu)
		{
			updateDelegateNonState += UpdateGUITexts;
		}
		else if(guitText != null)
		{
			guitText.text = string.Empty;
		}

		if (touchController != null)
		{
			// Input arrives only through these touch delegates.
			touchController.AddPressDelegate(OnPressPlayer);
			touchController.AddReleaseDelegate(OnReleasePlayer);
		}

		if (autoStart)
		{
			StartGame();
		}

		if(playerBoat != null)
		{
			boatStartPos = playerBoat.transform.position;
		}
	}

	protected void UpdateGUITexts()
	{
		if (guitText != null)
		{
			guitText.text = string.Format(
				"Time held:  {0:F3} \nTimer: {1:F3}\nState: {2}\nHold Pos: {3}\nInhale Duration: {4:F3}\nLife Left: {5}\n{6}",
				pressTime,
				timer,
				gameState,
				GlobalSettings.enemyHold,
				BreathingCalculator.GetInhaleDuration(),
				PlayerBoatMovement.s_health,
				guiExtraTxt
				);
		}

		if (hitsText != null)
		{

		}
	}
	
	/// <summary>
	/// Registered at START start, so a completion flagged during LOWHOLD ends the game when the
	/// next cycle begins.
	/// </summary>
	protected void CheckEndGame()
	{
		if(modulesCompleted)
		{
			OnEndGame();
		}
	}

	protected bool CheckDeadGame()
	{
		if(PlayerBoatMovement.s_health <= 0)
		{
			OnDeadGame();
			return true;
		}
		return false;
	}

	protected void OnStartPhase()
	{
		if (BIBG != null)
		{
			BIBG.FadeOut(0.5f);
		}
	}

	protected void OnRiseStart()
	{
		// Gives the rise animation the same length as the expected inhale.
		breathIndicator.StartRiseAnim(BreathingCalculator.GetInhaleDuration());
		if (BIBG != null)
		{
			BIBG.FadeIn(0.5f);
		}
	}

	protected void OnHoldStart()
	{
		breathIndicator.StartHold(timer);
	}

	protected void OnDropStart()
	{
		breathIndicator.StartDrop(timer);
	}

	/// <summary>
	/// Runs at HOLD start, right after a valid release. Strength is pressTime / inhaleDuration, so
	/// holding 3 seconds of a 4-second inhale adds 0.75. The rating comes from the 1-second
	/// difference.
	/// </summary>
	protected void PostInputCalculations()
	{
		SessionDataManager.PingBreathTaken(1);

		inhaleDuration = BreathingCalculator.GetInhaleDuration();

		if (!autoBreath)
		{
			BreathingCalculator.AddBreathStrength(pressTime / inhaleDuration);
		}

		timesPressed++;

		breathRating = PerfectRingController.EvalDoPerfect(inhaleDuration - pressTime);

		// Ratings that are negative or out of range of the ring array show no ring.
		if (doFeedbackRing && breathRating >= 0 && breathRating < perfectFeedbackRings.Length)
		{
			perfectFeedbackRings[breathRating].FadeIn(0.5f);
			perfectFeedbackRings[breathRating].FadeOut(0.5f);
			if (perfectFeedbackRings[breathRating].GetComponent<ScalePulser>() != null)
			{
				perfectFeedbackRings[breathRating].GetComponent<ScalePulser>().Pulse();
			}
		}
	}

	protected void OnLowHoldStart()
	{
		// Every LOWHOLD start counts as one full breath for analytics.
		SendAnalyticsViewOnStart.SendEvent("In-Game", "Full_Breath", false);
		SendAnalyticsViewOnStart.SendFullBreathPing();

		breathIndicator.StartLowHold(timer);
	}

	protected void DoStartPath()
	{
		playerPather.StartPath(timer);
	}

	protected void TryVibrate()
	{
		if (GlobalSettings.vibrate != 0)
		{
			Handheld.Vibrate();
		}
	}

	/// <summary>
	/// Runs at LOWHOLD start; the first time it detects death it clears doCheckDie, so OnDeadGame
	/// is not called again.
	/// </summary>
	protected void CheckDie()
	{
		if (!doCheckDie)
		{
			return;
		}

		if (CheckDeadGame())
		{
			doCheckDie = false;
		}
	}

	protected void SetEnemyHoldOnZeroTimer()
	{
		if (timer <= 0f)
		{
			SetEnemyHoldFalse();
		}
	}

	protected void SetEnemyHoldFalse()
	{
		GlobalSettings.enemyHold = false;
	}

	protected void SetEnemyHoldTrue()
	{
		GlobalSettings.enemyHold = true;
	}

	/// <summary>
	/// Registered for RISE: the damager that was switched on at RISE start turns off once the timer
	/// reaches zero.
	/// </summary>
	protected void UpdateDisableDamager()
	{
		if (timer > 0f)
		{
			return;
		}

		if (pdc == null)
		{
			return;
		}

		pdc.SetActive(false);
	}

	/// <summary>
	/// Counts only while the state timer is positive.
	/// </summary>
	protected void UpdatePlayTime()
	{
		if(timer > 0f)
		{
			currentPlayTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// End path for completing all modules; it shows the end screen through a static call rather
	/// than through endScreen.
	/// </summary>
	protected void OnEndGame()
	{
		EndGameScreen.S_DoEndGameScreen();

		canInteract = false;

		SendAnalyticsViewOnStart.SendScreen(Application.loadedLevelName + " Ended");

		if (!PlayerMetaData.IsFirstTime())
		{
			LevelSelectController.showFeedbackPrompt = true;
		}

		// end tracking data
		SessionDataManager.MarkGameEnd();
	}

	/// <summary>
	/// With showScreen false, as in ForceEndGame, the screen and the BIBG fade are skipped.
	/// Clearing updateDelegate stops the state machine in both cases.
	/// </summary>
	protected void OnDeadGame(bool showScreen = true)
	{
		if(showScreen)
		{
			endScreen.gameObject.SetActive(true);
			
			NewEndScreen newEndScreen = endScreen.GetComponent<NewEndScreen>();
			if (newEndScreen != null)
			{
				newEndScreen.DoEndGameScreen();
			}

			if (BIBG != null)
			{
				BIBG.FadeOut(0.5f);
			}
		}
		canInteract = false;
		updateDelegate = null;

		SendAnalyticsViewOnStart.SendScreen(Application.loadedLevelName + " Ended");

		PickupFry.hasPickedUp = false;

		if(!PlayerMetaData.IsFirstTime())
		{
			LevelSelectController.showFeedbackPrompt = true;
		}

		// end tracking data
		SessionDataManager.MarkGameEnd();
	}

	// Gets the next module(s) to be active
	protected void ModuleCheckCompleteds()
	{
		// Runs at LOWHOLD start. For example, with three modules: if the current module at index 2
		// is complete, 3 <= 3 sets modulesCompleted. If the module at index 0 is complete, the
		// module at index 1 is added.
		if (forceNextModule >= 0)
		{
			ForceModuleStart();
			return;
		}
		// first case -----------------------------------------------------------
		if(currModuleIdx >= 0 
			&& !gameModules[currModuleIdx].IsCompleted() )
		{
			return;
		}

		// second case ----------------------------------------------------------
		// if theres no more module to load
		// then that means all modules are succesfully completed
		if (gameModules.Length <= currModuleIdx + 1)
		{
			modulesCompleted = true;
			return;
		}

		// third case -----------------------------------------------------------
		// advance to next module
		currModuleIdx++;

		// The finished module is not removed here; ModuleDeactivateCompleted takes it out at the
		// next START.
		activeModules.Add(gameModules[currModuleIdx]);

		gameModules[currModuleIdx].FirstActivate();
		// The new module was not in activeModules when ModulesPhaseStart ran for LOWHOLD, so its
		// LOWHOLD begin hook is called directly here.
		gameModules[currModuleIdx].OnLowHoldBegin();

	}

	protected void ForceModuleStart()
	{
		if(forceNextModule < 0)
		{
			return;
		}
	}

	/// <summary>
	/// Removals are collected first and applied after the loop, because removing items from a List
	/// while a foreach walks it throws an InvalidOperationException. A completed module whose
	/// TryDeactivate returns false is tried again at the next START.
	/// </summary>
	protected void ModuleDeactivateCompleted()
	{
		List<ModuleBase> toBeRemoved = null;

		foreach(ModuleBase module in activeModules)
		{
			if (module.IsCompleted())
			{
				if (module.TryDeactivate())
				{
					if(toBeRemoved == null)
					{
						toBeRemoved = new List<ModuleBase>();
					}
					toBeRemoved.Add(module);
				}
			}
		}

		if(toBeRemoved != null)
		{
			foreach(ModuleBase removable in toBeRemoved)
			{
				activeModules.Remove(removable);
			}
		}
	}

	protected void ModulesPhaseStart()
	{
		// States with no case below, such as COUNTDOWN or END, only reach EnemyController.
		EnemyController.S_OnState(gameState);

		foreach (ModuleBase module in activeModules)
		{
			switch (gameState)
			{
				
				case GameStates.START:
					module.OnStartBegin();
					break;
				case GameStates.RISE:
					module.OnRiseBegin();
					break;
				case GameStates.HOLD:
					module.OnHoldBegin();
					break;
				case GameStates.WAITDROP:
					module.OnWaitDropBegin();
					break;
				case GameStates.DROP:
					module.OnDropBegin();
					break;
				case GameStates.LOWHOLD:
					module.OnLowHoldBegin();
					break;
			}
		}
	}
	
	protected void ModulesPhaseUpdate()
	{
		// The per-frame counterpart of ModulesPhaseStart, called from the update table of each
		// module-driven state.
		foreach (ModuleBase module in activeModules)
		{
			switch (gameState)
			{
				
				case GameStates.START:
					module.OnStartUpdate();
					break;
				case GameStates.RISE:
					module.OnRiseUpdate();
					break;
				case GameStates.HOLD:
					module.OnHoldUpdate();
					break;
				case GameStates.WAITDROP:
					module.OnWaitDropUpdate();
					break;
				case GameStates.DROP:
					module.OnDropUpdate();
					break;
				case GameStates.LOWHOLD:
					module.OnLowHoldUpdate();
					break;

			}
		}
	}

	protected bool ModuleIsValidRelease()
	{
		
		// Every active module must accept the release; an empty list accepts it.
		foreach (ModuleBase module in activeModules)
		{
			if(!module.IsValidRelease())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Called from CheckDieTimer when health drops to zero.
	/// </summary>
	protected void ModuleOnPlayerDeath()
	{
		foreach (ModuleBase module in activeModules)
		{
			module.OnPlayerDeath();
		}
	}

	//exhale moving towards top of screen
	protected void UpdateBoatExhalePos()
	{
		if (playerBoat == null)
		{
			return;
		}

		Vector3 newPos = playerBoat.transform.position;

		// The fraction runs from 0 to 1 as timer falls to zero; for example, with startTime 4 and
		// timer 1 it is 0.75. Lerping x from the current x makes the boat ease toward 0, while y
		// is placed 75% of the way from boatStartPos.y to boatTopScreenY.
		newPos.x = Mathf.Lerp(newPos.x, 0f, (startTime - timer) / startTime);

		newPos.y =  Mathf.Lerp(boatStartPos.y, boatTopScreenY, (startTime - timer) / startTime);

		playerBoat.transform.position = newPos;
	}

	protected void UpdateBoatInhalePos()
	{
		if (playerBoat == null)
		{
			return;
		}

		Vector3 newPos = playerBoat.transform.position;

		// The same fraction as the exhale update; for example, startTime 4 and timer 2 place y
		// halfway to boatTopScreenY.
		newPos.x = Mathf.Lerp(newPos.x, 0f, (startTime - timer) / startTime);

		newPos.y = Mathf.Lerp(boatStartPos.y, boatTopScreenY, (startTime - timer) / startTime);

		playerBoat.transform.position = newPos;
	}

	protected void UpdateReleasePrompt()
	{
		// update the position first
		if (playerPather != null && releasePrompt != null)
		{
			// Keeps the prompt one unit above the path follower every frame, even before it is
			// shown.
			releasePrompt.transform.position = playerPather.transform.position + Vector3.up * 1f;
		}


		// can return safely here
		if (releasePrompt == null || timer > -GlobalSettings.b_goodThreshold)
		{
			return;
		}

		// then update the fade
		if (!releasePrompt.GetIsIn())
		{
			releasePrompt.FadeIn(0.2f);
		}

	}

	protected void PromptTap()
	{
		// Shows the tap hint once the timer is at least one second past zero.
		if (timer <= -1f && fingerTap != null)
		{
			fingerTap.BoolPlayTrue(string.Empty, true);
		}
	}

	protected void UnPromptTap()
	{
		if (fingerTap != null)
		{
			fingerTap.BoolPlayFalse(string.Empty, true);
		}
	}

	protected void DoCountdownText()
	{
		if(countdownText == null || !countdownText.gameObject.activeSelf)
		{
			return;
		}

		// Example: a timer of 2.7 floors to 2 and shows "2". At -0.1 it floors to -1, which is
		// written and then hidden right away.
		if(Mathf.FloorToInt(timer) == currCountdown)
		{
			return;
		}

		currCountdown = Mathf.FloorToInt(timer);

		countdownText.text = currCountdown.ToString();

		if(currCountdown < 0)
		{
			countdownText.gameObject.SetActive(false);
		}
	}

	//-------------------------------------------CHECKS


	protected bool CheckTimerAndDeath()
	{
		// True only when time has run out and the player is still alive.
		if (timer <= 0f && PlayerBoatMovement.s_health > 0)
		{
			return true;
		}

		return false;
	}

	// since wait player input is the one that checks for death
	// we need to double check that the player actually dies if the breath mode
	// for example, for a robot controlled by an auto breather, we cant registers pressing it as actual player input
	protected void CheckDieTimer()
	{
		// On death, input stops and the update switches to a 1.5-second delay before the end
		// screen; modules are notified immediately.
		if (!doCheckDie)
		{
			return;
		}

		if (PlayerBoatMovement.s_health <= 0)
		{
			doCheckDie = false;
			canInteract = false;
			updateDelegate = UpdateDeathTimer;
			deathTimer = 1.5f;
			SoundManager.StopExhale();
			ModuleOnPlayerDeath();
		}
	}

	protected void UpdateDeathTimer()
	{
		// Time.deltaTime is scaled by Time.timeScale, so a slowed time scale makes the delay last
		// longer in real time.
		deathTimer -= Time.deltaTime;

		if (deathTimer <= 0f)
		{
			updateDelegate = null;
			OnDeadGame(true);
		}
	}
}

/*
 * Runs the interactive breathing tutorial on top of BreathController's state machine. StartGame
 * resets the counters and fills the per-state tables of start, end-check and update delegates that
 * the inherited machinery uses. Touch press and release callbacks switch updateDelegate between
 * the waiting, drop and low-hold updates. Each state's start handler fades prompts and drives the
 * breath indicator and cloud animations, and the LOWHOLD start counts a breath. Once one breath is
 * counted, the next START phase hides the tutorial and tells the opening controller that it ended.
 */
using UnityEngine;

public class NewTutorialController : BreathController 
{
	public NewOpeningController noc;

	public PlayerTouchController touchController;

	public PlayerController breathIndicator;
	public FadeMeInOut BIBG;
	public DialogBubbleController dbc;

	public FloatySprite promptBreatheIn;
	public FloatySprite promptBreatheOut;
	public FadeMeInOut promptHoldBreath;
	public FadeMeInOut promptRelease;

	public AnimatorTriggerer cloudGuy;
	public AnimatorTriggerer exhaleFX;
	public AnimatorTriggerer inhaleFX;

	public RotaterController throbber;
	public FadeMeInOut throbberMid;

	public AnimatorTriggerer fingerIcon;



	//For calculating BPM if needed
	protected int timesPressed;
	protected float totalTime;

	//Safe wait
	protected bool canInteract;

	//Should we show that the press is invalid?
	protected bool invalidFlag;

	/// <summary>
	/// Estimates breaths per minute from the mean press length. totalTime/timesPressed is scaled by
	/// the sum of the phase fractions over the drop fraction to give a full cycle, and 60 is
	/// divided by that cycle. Example: a mean of 4 with hold 0.5, drop 1.5 and low hold 0.5 gives 4
	/// × 3.5 / 1.5 ≈ 9.33 per cycle, about 6.4 BPM. With no presses recorded, the float division is
	/// 0/0 and returns NaN.
	/// </summary>
	public float GetBPM()
	{
		return 60f/(totalTime/timesPressed * (1f + holdTimeFraction + dropTimeFraction + lowHoldTimeFraction)/dropTimeFraction);
	}


	/// <summary>
	/// Touch-down handler. It returns early unless interaction is allowed and ValidPressState
	/// agrees; otherwise it switches the per-frame update to press2Delegate, which
	/// InitDefaultDelegates sets to UpdateDrop.
	/// </summary>
	public void OnPressPlayer()
	{
		//Can we accept input right now?
		if(!canInteract || !ValidPressState())
			return;

		updateDelegate = press2Delegate;

		cloudGuy.BoolPlayFalse("Hold", true);
	}

	/// <summary>
	/// Touch-up handler. A long enough press moves on to release2Delegate (UpdateLowHold). A short
	/// press returns to UpdateWaitDrop, resets the overlay and exhale animations, and sets
	/// invalidFlag so that the next wait prompt says the release was too soon.
	/// </summary>
	public void OnReleasePlayer()
	{
		if(!canInteract || !ValidPanState())
			return;

		if(ValidReleaseInput())
		{
			updateDelegate = release2Delegate;
		}
		else
		{
			updateDelegate = releaseFail2Delegate;
			breathIndicator.SetOverlayScale(1f);

			cloudGuy.BoolPlayFalse("Exhale", true);
			cloudGuy.BoolPlayTrue("Hold", true);

			exhaleFX.BoolPlayFalse(string.Empty, true);
			

			invalidFlag = true;
		}
	}

	/// <summary>
	/// InitDefaultDelegates assigns most table slots with plain =, so InitDelegates runs after it
	/// to add its handlers. useCalibratedTime ends up true because InitDelegates sets it.
	/// timesPressed must be zeroed here because OnStartPhase ends the tutorial once it reaches 1.
	/// </summary>
	public void StartGame()
	{
		EnemyController.s_quickLaserMode = false;
		gameState = GameStates.READY;
		EnemyController.s_waitForDespawn = true;
		useCalibratedTime = false;
		InitDefaultDelegates();
		InitDelegates();
		PlayerController.S_Reset();
		updateDelegate = UpdateStart;
		canInteract = true;

		timesPressed = 0;
		enabled = true;
		totalTime = 0;

		//hard code to be 3 seconds
		BreathingCalculator.SetCalibratedTime(3.0f);
	}
	
	/// <summary>
	/// Without an assigned touch controller, no press or release handler is registered here.
	/// </summary>
	void Start ()
	{
		if(touchController != null)
		{
			touchController.AddPressDelegate(OnPressPlayer);
			touchController.AddReleaseDelegate(OnReleasePlayer);
		}
	}




	/// <summary>
	/// Adds the tutorial's extra work: a time-scale update while in WAITDROP, plus ResetPressTime
	/// at DROP start and IncrementPressTime on each DROP update, alongside the DROP handlers set by
	/// the defaults.
	/// </summary>
	protected void InitDelegates()
	{
		useCalibratedTime = true;

		AddDelegateToStateUpdate(GameStates.WAITDROP,MoveTimescaleZero);
		
		AddDelegateToStateStart(GameStates.DROP,ResetPressTime);
		AddDelegateToStateUpdate(GameStates.DROP,IncrementPressTime);
	}
	/// <summary>
	/// Sets which states take press and pan input, the three delegates the touch handlers switch
	/// to, and the state tables indexed by GameStates.
	/// </summary>
	protected void InitDefaultDelegates()
	{
		inputPressState = GameStates.WAITDROP;
		inputPanState = GameStates.DROP;
		
		press2Delegate 			= UpdateDrop;
		release2Delegate 		= UpdateLowHold;
		releaseFail2Delegate 	= UpdateWaitDrop;
		
		int index;

		
		index = (int)GameStates.START;
		stateStartDelegates[index] = OnStartPhase;
		
		index = (int)GameStates.RISE;
		stateStartDelegates[index] = OnRiseStart;
		
		index = (int)GameStates.HOLD;
		stateStartDelegates[index] = OnHoldStart;
		
		index = (int)GameStates.WAITDROP;
		// Uses += here while the other slots use =, so anything already in this slot stays and the
		// wait prompt is added after it.
		stateStartDelegates[index] += OnWaitDropStart;
		
		index = (int)GameStates.DROP;
		stateStartDelegates[index] = OnDropStart;
		// Vibration runs after OnDropStart, once per DROP start.
		stateStartDelegates[index] += TryVibrate;
		
		
		index = (int)GameStates.LOWHOLD;
		// Counting runs before OnLowHoldStart, so timesPressed already includes this breath when
		// pressTime is added to totalTime.
		stateStartDelegates[index] = PostInputCalculationsExhale;
		stateStartDelegates[index] += OnLowHoldStart;
		
		index = (int)GameStates.CHECKEVENTS;
		
		/// STATE CHECK END
		
		index = (int)GameStates.START;
		stateCheckEndDelegates[index] = CheckTimer;
		
		index = (int)GameStates.RISE;
		stateCheckEndDelegates[index] = CheckTimer;
		
		index = (int)GameStates.HOLD;
		stateCheckEndDelegates[index] = CheckTimer;
		
		index = (int)GameStates.WAITDROP;
		// WAITDROP and DROP end on player input, not on the timer.
		stateCheckEndDelegates[index] = WaitPlayerInput;
		
		index = (int)GameStates.DROP;
		stateCheckEndDelegates[index] = WaitPlayerInput;
		
		index = (int)GameStates.LOWHOLD;
		stateCheckEndDelegates[index] = CheckTimer;
		
		index = (int)GameStates.CHECKEVENTS;
		stateCheckEndDelegates[index] = null;
		
		
		/// STATE UPDATE
		
		index = (int)GameStates.START;
		
		index = (int)GameStates.RISE;
		stateUpdateDelegates[index] = MoveTimescaleNormal;
		
		index = (int)GameStates.HOLD;
		stateUpdateDelegates[index] = MoveTimescaleNormal;
		
		index = (int)GameStates.WAITDROP;
		
		index = (int)GameStates.DROP;
		// During DROP, the prompt checks run before the slow time scale on each update.
		stateUpdateDelegates[index] = UpdateBreathOutPrompt;
		stateUpdateDelegates[index] += MoveTimescaleSlow;
		
		index = (int)GameStates.LOWHOLD;
		stateUpdateDelegates[index] = MoveTimescaleSlow;
		
		index = (int)GameStates.CHECKEVENTS;
		stateUpdateDelegates[index] = MoveTimescaleNormal;

	}



	protected void PostInputCalculationsExhale()
	{
		SessionDataManager.PingBreathTaken(1);
		timesPressed++;
	}
	
	/// <summary>
	/// With no breath counted, this shows the first instruction. After one breath it resets the
	/// indicator, fades its background, deactivates this object, calls noc.OnTutorialEnd and
	/// disables the component. The hold prompt is faded in both cases.
	/// </summary>
	protected void OnStartPhase()
	{
		if(dbc != null)
		{
			dbc.FadeOut(0.2f);
		}

		if(cloudGuy != null)
		{
			cloudGuy.BoolPlayFalse("Talk", true);
		}

		breathIndicator.ResetAnim();
		if(timesPressed >= 1)
		{
			breathIndicator.Reset();
			BIBG.FadeOut(0.5f);
			gameObject.SetActive(false);
			noc.OnTutorialEnd();

			enabled = false;
		}
		else
		{
			dbc.ShowText("Take a slow and shallow breath.");

			if(cloudGuy != null)
			{
				cloudGuy.BoolPlayTrue("Talk", true);
			}
		}

		if(promptHoldBreath != null && promptHoldBreath.GetIsIn())
			promptHoldBreath.FadeOut(0.2f);


	}
	
	protected void OnRiseStart()
	{
		breathIndicator.StartRiseAnim(BreathingCalculator.GetInhaleDuration());

		//FMIO BIBG if available
		if(BIBG != null)
			BIBG.FadeIn(0.5f);

		if(promptBreatheIn != null)
		{
			promptBreatheIn.FadeIn(0.2f);
			promptBreatheIn.Rise();
		}
		cloudGuy.BoolPlayTrue("Inhale", true);

		inhaleFX.BoolPlayTrue(string.Empty, true);
		
	}
	
	protected void OnHoldStart()
	{
		breathIndicator.StartHold(timer);

		
		if(promptBreatheIn != null)
		{
			promptBreatheIn.FadeOut(0.2f);
			promptBreatheIn.Still();
		}

		if(promptHoldBreath != null)
			promptHoldBreath.FadeIn(0.2f);

		cloudGuy.BoolPlayFalse("Inhale", true);

		inhaleFX.BoolPlayFalse(string.Empty, true);
	}

	protected void OnWaitDropStart()
	{
		breathIndicator.StartDrop(0f);
		
		if(promptHoldBreath != null)
			promptHoldBreath.FadeOut(0.5f);

		if(promptBreatheOut != null && promptBreatheOut.GetFMIO().GetIsIn())
		{
			promptBreatheOut.FadeOut(0.5f);
			promptBreatheOut.Still();
		}


		// invalidFlag is set only by a too-short release and cleared at DROP start, so the
		// too-soon text shows at most once per short release.
		if(invalidFlag == false)
		{
			dbc.ShowText("Touch & hold the screen while you breathe out.");
		}
		else
		{
			dbc.ShowText("You released too soon!\nTouch & hold the screen while you breathe out.");
		}

		if(cloudGuy != null)
			cloudGuy.BoolPlayTrue("Talk", true);

		if(fingerIcon != null)
			fingerIcon.BoolPlayTrue(string.Empty, true);
	}
	
	protected void OnDropStart()
	{
		//Reset this flag
		invalidFlag = false;
		
		breathIndicator.StartDrop(timer);
		
		if(promptBreatheOut != null)
		{
			promptBreatheOut.FadeIn(0.5f);
			promptBreatheOut.Sink();
		}

		dbc.FadeOut(0.2f);
		


		if(cloudGuy != null)
			cloudGuy.BoolPlayFalse("Talk", true);

		cloudGuy.BoolPlayTrue("Exhale", true);

		exhaleFX.BoolPlayTrue(string.Empty, true);

		if(fingerIcon != null)
			fingerIcon.BoolPlayFalse(string.Empty, true);
	}
	
	/// <summary>
	/// Sends the full-breath analytics, swaps the exhale and release prompts for the hold prompt,
	/// and adds this press's pressTime to totalTime for GetBPM.
	/// </summary>
	protected void OnLowHoldStart()
	{
		SendAnalyticsViewOnStart.SendEvent("In-Game","Full_Breath_Calibration", true);
		SendAnalyticsViewOnStart.SendFullBreathPing();

		breathIndicator.StartLowHold(timer);
		if(promptBreatheOut != null && promptBreatheOut.GetFMIO().GetIsIn())
		{
			promptBreatheOut.FadeOut(0.2f);
			promptBreatheOut.Still();
		}

		if(promptRelease != null && promptRelease.GetIsIn())
		{
			promptRelease.FadeOut(0.5f);
		}
		if(promptHoldBreath != null)
			promptHoldBreath.FadeIn(0.2f);

		cloudGuy.BoolPlayFalse("Exhale", true);

		exhaleFX.BoolPlayFalse(string.Empty, true);

		totalTime += pressTime;
	}
	
	protected void TryVibrate()
	{
		if(GlobalSettings.vibrate != 0)
		{
			Handheld.Vibrate();
		}
	}
	/// <summary>
	/// A release counts only once pressTime reaches 2; exactly 2 passes.
	/// </summary>
	protected bool ValidReleaseInput()
	{
		if(pressTime < 2f)
			return false;
		
		return true;
	}

	//This is not the best way to do it, but whatever...
	protected void UpdateBreathOutPrompt()
	{
		if(timer < 0.2f)
		{
			if(promptBreatheOut != null && promptBreatheOut.GetFMIO().GetIsIn())
			{
				promptBreatheOut.FadeOut(0.5f);
				promptBreatheOut.Still();
			}
		}

		// Example: with startTime 4, the release prompt fades in once timer is below 2.8. The
		// GetIsIn check stops it from fading in again on every update.
		if(timer < startTime * 0.7f)
		{
			if(promptRelease != null && !promptRelease.GetIsIn())
			{
				promptRelease.FadeIn(0.2f);
			}
		}
	}



	/// <summary>
	/// Speed falls by 40 for each unit of pressTime beyond 1: pressTime 1 gives 180, 2 gives 140
	/// and 4.5 gives 40, and above 5.5 the value is negative.
	/// </summary>
	protected void ThrobberSlowdown()
	{
		throbber.StartRotate(180f - (pressTime - 1f) * 40f, false, false);
	}
}

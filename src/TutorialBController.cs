/*
 * Runs a three-round guided breathing tutorial on BreathController's phase machine, fading
 * round-specific prompts and animations as each phase begins. StartTutorial arms a 0.5 s wait,
 * then input is enabled and updateDelegate becomes UpdateStart. A valid press switches to
 * press2Delegate; a release moves on to release2Delegate after at least 2 seconds of pressing, or
 * falls back to UpdateStart with an oops prompt. timesPressed advances only when low hold begins,
 * and after three rounds the start phase shows tutorialUI and ends interaction.
 */
using UnityEngine;

public class TutorialBController : BreathController 
{
	public PlayerController breathIndicator;
	public PlayerTouchController touchController;
	public GUIText guiText;
	public bool canInteract;

	public FadeMeInOut playerBI;
	public VariableFrameAnim lungs;
	public AnimatorTriggerer windpipe;
	public AnimatorTriggerer windpipeEx;
	public AnimatorTriggerer inhaleBreath;
	public AnimatorTriggerer exhaleBreath;
	public FadeMeInOut bodyPattern;
	public FadeMeInOut ribs;
	public FadeMeInOut holdAndBreath1;
	public FloatySprite breathIn;
	public FadeMeInOut oopsTryLonger;
	public FadeMeInOut great1;
	public FloatySprite release;
	public FloatySprite breathout;
	public FadeMeInOut holdScreen;
	public FloatySprite breathInSmall;
	public FadeMeInOut great2;

	public FadeMeInOut oops2;
	public FadeMeInOut releaseSmall;
	public FadeMeInOut holdBreathSmall;
	public FloatySprite breathout2;
	public FadeMeInOut lungsDiaphragm;
	public FadeMeInOut breathWithBelly;
	public FadeMeInOut releaseSmall2;

	public GameObject tutorialAnim; 
	public GameObject tutorialUI;
	public InstructionsController instructionController;
	public CalibrateController calibrateController;


	
	/// <summary>
	/// Completed rounds; 0, 1 and 2 each choose their own prompts, and windpipe animations play
	/// only once it exceeds 1.
	/// </summary>
	protected int timesPressed = 0;
	/// <summary>
	/// True while the inhale animation runs, so its start and end triggers fire once each.
	/// </summary>
	protected bool animFlag = false;
	protected float animTimer = 7f;
	protected Vector3 biCaliPos;
	protected float biMoveSpeed = 0f;
	/// <summary>
	/// Set by a too-short release; it suppresses the usual instruction prompt at the next start
	/// phase and lets StartPhaseWaitOops swap the oops prompt back out. A successful hold clears
	/// it.
	/// </summary>
	protected bool failFlag = false;

	/// <summary>
	/// Both buttons hand off to another controller, then call DeInit, which deactivates this
	/// object.
	/// </summary>
	public void BtnPressReady()
	{
		calibrateController.StartCalibrate();
		DeInit();
	}

	public void BtnPressInstruction()
	{
		instructionController.ShowInstructions();
		DeInit();
	}

	public int GetTimesPressed()
	{
		return timesPressed;
	}

	public void OnStartPress()
	{	

		
		// Presses are ignored until the intro wait ends; an accepted press also hides the intro
		// animation.
		if (canInteract && ValidPressState())
		{

			updateDelegate = press2Delegate;
			tutorialAnim.SetActive (false);
		}

	}
	
	
	public void OnRelease()
	{
		
		if (!canInteract || !ValidPanState())
			return;
		
		// A press of 2 seconds or more counts as a full inhale and proceeds to the hold; shorter
		// ones reset the round below.
		if (pressTime >= 2f)
		{
			updateDelegate = release2Delegate;
			return;
		}
		
		updateDelegate = UpdateStart;
		breathIn.FadeOut(.5f);
		
		// Stop the inhale animation and rewind the lungs so the retry starts from frame 0.
		if (animFlag)
		{
			animFlag = false;
			if (inhaleBreath != null)
				inhaleBreath.BoolPlayFalse(string.Empty, true);
			
			if (windpipe != null && timesPressed > 1)
				windpipe.TriggerEnd();

			lungs.Stop();
			lungs.GoToFrame(0);
		}
		
		// Each round shows its own oops prompt; in rounds 0 and 1 the rising inhale prompt is
		// frozen and hidden at once.
		if (timesPressed == 0) 
		{
			oopsTryLonger.FadeIn(.5f);
			breathIn.Still();
			breathIn.FadeOut(0f);
		} 
		
		if (timesPressed == 2) 
		{
			oopsTryLonger.FadeIn(.5f);
			breathWithBelly.FadeOut(.5f);
		}
		
		if (timesPressed == 1)
		{
			oops2.FadeIn(.5f);
			breathInSmall.Still();
			breathInSmall.FadeOut(0f);
		}
		
		
		failFlag = true;
	}

	public void StartTutorial () 
	{
		canInteract = false;
		// The intro wait is handled by UpdateWaitTutorialAnim; updateDelegate stays null until it
		// ends, so no phase logic runs before then.
		animTimer = .5f;
		updateDelegateNonState = UpdateWaitTutorialAnim;
		updateDelegate = null;
		gameState = GameStates.READY;
		biCaliPos = calibrateController.calibrateBIPos;
		// A speed that covers the gap between the tutorial and calibrated indicator positions in 2
		// seconds: a 3-unit gap gives 1.5 units per second. UpdateMoveBI uses it in round 2.
		biMoveSpeed = Vector3.Distance(biCaliPos, calibrateController.tutorialBIPos)/2f;
		Debug.Log ("biMoveSpeed "+biMoveSpeed);
		
		SendAnalyticsViewOnStart.SendScreen("Tutorial Begins");
	}
	
	public void DeInit()
	{
		canInteract = false;


		// Ends any inhale or exhale animation still running so no trigger is left on, then rewinds
		// the lungs and hides the tutorial objects.
		if (animFlag)
		{
			animFlag = false;
			if (inhaleBreath != null)
				inhaleBreath.BoolPlayFalse(string.Empty, true);
			
			if (windpipe != null && timesPressed > 1)
				windpipe.TriggerEnd();
			
		}

		if (gameState == GameStates.DROP)
		{
			if (exhaleBreath != null)
				exhaleBreath.TriggerEnd();
			
			if (windpipeEx != null && timesPressed > 1)
				windpipeEx.TriggerEnd();
		}
			
		
		lungs.Stop();
		lungs.GoToFrame(0);
		gameObject.SetActive (false);
		tutorialUI.SetActive(false);
		breathIndicator.ResetAnim();
		tutorialAnim.SetActive (false);
	}
	
	// Use this for initialization
	void Start () 
	{
		inputPressState = GameStates.START;
		inputPanState = GameStates.RISE;
		
		press2Delegate = UpdateRise;
		release2Delegate = UpdateHold;
		
		if (null != touchController)
		{
			touchController.AddPressDelegate(OnStartPress);
			touchController.AddReleaseDelegate(OnRelease);
		}

		InitDelegates();
		updateDelegate = null;
		useCalibratedTime = false;
	}

	protected void InitDelegates()
	{
		inputPressState = GameStates.START;
		inputPanState = GameStates.RISE;
		
		press2Delegate = UpdateRise;
		release2Delegate = UpdateHold;
		
		// Per-phase callbacks are stored in base arrays indexed by the GameStates value: what runs
		// on entry, what decides the phase has ended, and what runs every frame meanwhile. +=
		// chains several callbacks in order.
		int idx = (int)GameStates.START;
		stateStartDelegates[idx] = OnStartPhase;
		stateCheckEndDelegates[idx] = WaitPlayerInput;
		stateUpdateDelegates[idx] = StartPhaseWaitOops;
		
		
		idx = (int)GameStates.RISE;
		stateStartDelegates[idx] = OnRisePhase;
		stateStartDelegates[idx] += ResetPressTime;
		stateCheckEndDelegates[idx] = WaitPlayerInput;
		stateUpdateDelegates[idx] = IncrementPressTime;
		stateUpdateDelegates[idx] += RiseEndAnim;
		stateUpdateDelegates[idx] += RiseShowRelease;
		
		idx = (int)GameStates.HOLD;
		stateStartDelegates[idx] = OnHoldPhase;
		stateCheckEndDelegates[idx] = CheckTimer;
		stateUpdateDelegates[idx] = null;
		
		
		idx = (int)GameStates.DROP;
		stateStartDelegates[idx] = OnDropPhase;
		stateCheckEndDelegates[idx] = CheckTimer;
		stateUpdateDelegates[idx] = null;
		
		
		idx = (int)GameStates.LOWHOLD;
		stateStartDelegates[idx] = OnLowHoldPhase;
		stateCheckEndDelegates[idx] = CheckTimer;
		stateUpdateDelegates[idx] = LowHoldEndAnim;
		stateUpdateDelegates[idx] += UpdateMoveBI;
	}

	protected void OnStartPhase()
	{
		Debug.Log ("onstart");
		// After three rounds the start phase shows the follow-up UI instead of re-enabling
		// PressHold.
		if (timesPressed > 2)
		{
			canInteract = false;
			tutorialUI.SetActive(true);
		}
		else
		{
			UIController.SetButtonInteractable("PressHold", true, false);
		}

		breathIndicator.ResetAnim();
		
		if (timesPressed == 0 && !failFlag)
			holdAndBreath1.FadeIn(.5f);
		
		if (timesPressed == 1 && !failFlag)
			holdScreen.FadeIn(.5f);

		if (timesPressed == 2)
		{
			ribs.FadeOut(.5f);
			if (!failFlag)
				lungsDiaphragm.FadeIn(.5f);
		}

	}
	
	protected void OnRisePhase()
	{
		if (timesPressed == 0)
		{
			// Only the first round pins the inhale to 2 seconds; later rounds use the timer as it
			// stands and also animate the indicator.
			timer = 2f;
		}
		
		if (timesPressed >= 1)
		{
			breathIndicator.StartRiseAnim(BreathingCalculator.GetInhaleDuration());
			playerBI.FadeIn(.5f);
		}
		
	
		if (lungs != null)
		{
			// Playback speed is frames divided by seconds, so the lungs fill over the timer: 30
			// frames over 2 s gives 15.
			float multiplier = lungs.GetFrames()/timer;
			lungs.Play(true, false, multiplier);
		}
			
		
		if (!animFlag)
		{
			animFlag = true;
			if (inhaleBreath != null)
				inhaleBreath.BoolPlayTrue(string.Empty, true);
			
			if (windpipe != null && timesPressed > 1)
				windpipe.TriggerStart();
		}
		
		UIController.SetButtonInteractable("PressHold", false, true);
		UIController.SetButtonAlpha("Skip", .5f);

		if (timesPressed == 0)
		{
			breathIn.FadeIn(.2f);
			breathIn.Rise(false);
			holdAndBreath1.FadeOut(.5f);
			oopsTryLonger.FadeOut(.5f);
		}
		
		if (timesPressed == 1)
		{
			breathInSmall.FadeIn(.2f);
			breathInSmall.Rise(false);
			holdScreen.FadeOut(.5f);
			oops2.FadeOut(.5f);
		}

		if (timesPressed == 2)
		{
			breathWithBelly.FadeIn(.5f);
			holdAndBreath1.FadeOut(.5f);
			lungsDiaphragm.FadeOut(.5f);
			oopsTryLonger.FadeOut(.5f);
		}
	}

	
	protected void OnHoldPhase()
	{
		if (timesPressed == 0)
		{
			// In the first round the press time is pinned to 2 and the hold timer ends at 0.1
			// seconds, so the hold is nearly skipped.
			pressTime = 2f;
			timer = pressTime * holdTimeFraction;
			timer = 0.1f;
		}
		if (timesPressed >= 1)
			breathIndicator.StartHold(timer);

		lungs.Stop();
		
		if (animFlag)
		{
			animFlag = false;
			if (inhaleBreath != null)
				inhaleBreath.BoolPlayFalse(string.Empty, true);
			
			if (windpipe != null && timesPressed > 1)
				windpipe.TriggerEnd();
			
			lungs.Stop();
		}

		if (timesPressed == 0)
		{
			release.FadeOut(0.5f);
			
			if (breathIn.GetFMIO().GetIsIn())
				breathIn.FadeOut(.5f);
		}
		
		if (timesPressed == 1)
		{
			releaseSmall.FadeOut(.5f);
			
			if (breathInSmall.GetFMIO().GetIsIn())
				breathInSmall.FadeOut(.5f);
			
			holdBreathSmall.FadeIn(.5f);
			holdAndBreath1.FadeOut(.5f);
		}

		if (timesPressed == 2)
		{
			releaseSmall2.FadeOut(.5f);
		}
		
		// Reaching the hold means the inhale succeeded, so any earlier failure is cleared.
		failFlag = false;
	}

	protected void OnDropPhase()
	{		
		if (timesPressed >= 1)
			breathIndicator.StartDrop(timer);
		
		
		if (lungs != null)
		{
			float currframe = lungs.CurrentFrame();
			// Speed is scaled from the current frame so the lungs play back to frame 0 within the
			// timer: frame 30 with a 4 s timer gives 7.5.
			float multiplier = currframe/timer;
			lungs.Play(false, true, multiplier);
		}
		
		if (exhaleBreath != null)
			exhaleBreath.TriggerStart();
	
		if (windpipeEx != null && timesPressed > 1)
			windpipeEx.TriggerStart();
		
		if (timesPressed == 1)
		{
			bodyPattern.FadeIn(timer * .5f, true, .7f);
			bodyPattern.FadeOut(timer * .5f);
		}
		
		if (timesPressed == 0)
		{
			breathout.FadeIn(.5f);
			breathout.Sink(false);
		}
		
		if (timesPressed == 1)
		{
			holdBreathSmall.FadeOut(.5f);
			breathout2.FadeIn(.5f);
			breathout2.Sink(false);
		}
	}
	
	protected void OnLowHoldPhase()
	{
		SendAnalyticsViewOnStart.SendFullBreathPing();
		if (timesPressed > 0)
			breathIndicator.StartLowHold(timer);
		
		if (exhaleBreath != null)
			exhaleBreath.TriggerEnd();
		
		if (windpipeEx != null && timesPressed > 1)
			windpipeEx.TriggerEnd();

		if (timesPressed == 0)
		{
			breathout.FadeOut(.5f);
			playerBI.FadeIn(.5f);
		}
		
		if (timesPressed == 1)
		{
			breathout2.FadeOut(.5f);
			holdBreathSmall.FadeIn(.5f);
		}
		
		if (timesPressed == 2)
		{
			breathWithBelly.FadeOut(.5f);
		}
		
		// The only place a round is counted, so a round completes only after a full exhale.
		timesPressed ++;
	}

	
	protected void RiseEndAnim()
	{
		// Runs every rise frame but acts once, when the timer reaches zero while the inhale is
		// still flagged: it ends the inhale and shows the round's great prompt.
		if (timer > 0f || !animFlag)
			return;

		if (animFlag)
		{
			animFlag = false;
			if (inhaleBreath != null)
				inhaleBreath.BoolPlayFalse(string.Empty, true);
			
			if (windpipe != null && timesPressed > 1)
				windpipe.TriggerEnd();

		}
		
		if (timesPressed == 0)
		{
			breathIn.FadeOut(.5f);
			great1.FadeIn(.2f);
			great1.FadeOut(1f);
		}
		
		if (timesPressed == 1)
		{
			breathInSmall.FadeOut(.5f);
			great2.FadeIn(.2f);
			great2.FadeOut(1f);
		}
		
	}

	protected void RiseShowRelease()
	{
		
		// Waits until half a second after the timer runs out; the GetIsIn checks keep the release
		// prompt from fading in again every frame.
		if (timer >= -.5f)
			return;
		
		if (timesPressed == 0)
		{
			if (release.GetFMIO() == null || (release.GetFMIO().GetIsIn() && release.gameObject.activeSelf
			    ))
				return;
			
			release.FadeIn(.5f);
			release.Hover();
		}
		
		if (timesPressed == 1)
		{
			if (releaseSmall == null || (releaseSmall.GetIsIn() && releaseSmall.gameObject.activeSelf))
				return;
			
			releaseSmall.FadeIn(.5f);
		}

		if (timesPressed == 2)
		{
			
			if (releaseSmall2 == null || (releaseSmall2.GetIsIn() && releaseSmall2.gameObject.activeSelf))
				return;
			
			releaseSmall2.FadeIn(.5f);
		}
	}
	
	
	protected void LowHoldEndAnim()
	{
		if (timesPressed == 2)
		{
			// Round 2 only, and once: when 0.5 s or less remain and the ribs are not yet shown,
			// every lungs child fades in over the remaining time.
			if (timer > .5f || ribs.GetIsIn())
				return;
			lungs.GetComponent<FadeMeInOut>().FadeIn(.5f);
			FadeMeInOut[] fmios = lungs.GetComponentsInChildren<FadeMeInOut>();
			foreach (FadeMeInOut fmio in fmios)
			{
				fmio.Reset();
				fmio.FadeIn(timer);
			}
			
			ribs.FadeIn(.5f);
			holdBreathSmall.FadeOut(.5f);
		}
	}
	

	
	
	protected void StartPhaseWaitOops()
	{
		// Once the timer reaches -1.5 after a failed release, restores the round's instruction
		// prompt and clears failFlag so this happens once.
		if (timer > -1.5f || !failFlag)
			return;
		
		failFlag = false;
		if (timesPressed == 0)
		{
			oopsTryLonger.FadeOut(.3f);
			holdAndBreath1.FadeIn(.5f);
		}
		
		if (timesPressed == 1)
		{
			oops2.FadeOut(.3f);
			holdScreen.FadeIn(.5f);
		}
		
		if (timesPressed == 2)
		{
			oopsTryLonger.FadeOut(.3f);
			lungsDiaphragm.FadeIn(.5f);
		}
	}



	protected void UpdateWaitTutorialAnim()
	{
		animTimer -= Time.deltaTime;
		
		if (animTimer <= 0)
		{
			canInteract = true;
			UIController.SetButtonInteractable("PressHold", true, false);
			updateDelegateNonState -= UpdateWaitTutorialAnim;
			updateDelegate = UpdateStart;
		}
	}

	protected void UpdateMoveBI()
	{
		if (timesPressed != 2)
			return;
		
		breathIndicator.transform.position = Vector3.MoveTowards(breathIndicator.transform.position, biCaliPos, biMoveSpeed * Time.deltaTime);
		
		// Snaps to the calibrated position when the timer ends, in case MoveTowards has not
		// arrived yet.
		if (timer <= 0)
			breathIndicator.transform.position = biCaliPos;
		
	}
}

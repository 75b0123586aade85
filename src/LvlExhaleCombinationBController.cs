/*
 * Sets up the exhale variant of the combination level by wiring callbacks into the inherited
 * breath state machine. InitDelegates turns on exhale mode and calibrated time. It then adds
 * per-state start and update handlers for the player path, the tap prompt, press timing and the
 * module phase hooks. InitDefaultDelegates fills the base per-state arrays of start, end-check and
 * update delegates, choosing player-input waits or timers depending on autoBreath. On entering
 * LOWHOLD, PostInputCalculationsExhale scores the press just made against the calibrated inhale
 * duration and shows the matching feedback ring.
 */
using UnityEngine;
public class LvlExhaleCombinationBController : LvlCombinationBController {

	public LvlExhaleCombinationBController () {
	}

	protected override void InitDelegates(){

		isExhaleMode = true;
		useCalibratedTime = true;

		// In WAITDROP, pdc is deactivated, movement time is held at zero every frame and the tap
		// prompt is shown; the DROP start handlers reverse the prompt and pdc again.
		this.AddDelegateToStateStart(BreathController.GameStates.WAITDROP, new BreathController.DelegateVoid(pdc.SetActiveFalse));
		this.AddDelegateToStateUpdate(BreathController.GameStates.WAITDROP, new BreathController.DelegateVoid(this.MoveTimescaleZero));
		this.AddDelegateToStateUpdate(BreathController.GameStates.WAITDROP, new BreathController.DelegateVoid(this.PromptTap));

		// The DROP start handlers run in the order they are added, so the path starts and the
		// press time is zeroed before IncrementPressTime begins counting each frame; pressTime
		// therefore measures how long DROP has lasted.
		this.AddDelegateToStateStart(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.DoStartPath));
		this.AddDelegateToStateStart(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.ResetPressTime));
		this.AddDelegateToStateStart(BreathController.GameStates.DROP, new BreathController.DelegateVoid(pdc.SetActiveTrue));
		this.AddDelegateToStateStart(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.UnPromptTap));
		this.AddDelegateToStateUpdate(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.IncrementPressTime));
		this.AddDelegateToStateUpdate(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.UpdateDisableDamager));
		this.AddDelegateToStateUpdate(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.CheckDieTimer));

		// LOWHOLD stops the player path, and the next RISE calls Reset on it before the cycle
		// continues.
		this.AddDelegateToStateStart(BreathController.GameStates.LOWHOLD, new BreathController.DelegateVoid(pdc.SetActiveFalse));
		this.AddDelegateToStateStart(BreathController.GameStates.LOWHOLD, new BreathController.DelegateVoid(playerPather.StopPath));
		this.AddDelegateToStateUpdate(BreathController.GameStates.LOWHOLD, new BreathController.DelegateVoid(this.CheckDieTimer));

		this.AddDelegateToStateStart(BreathController.GameStates.RISE, new BreathController.DelegateVoid(playerPather.Reset));

		// Each state from START through LOWHOLD gets ModulesPhaseStart on entry and
		// ModulesPhaseUpdate every frame; the trailing comments number these phases in the order
		// START, RISE, HOLD, WAITDROP, DROP, LOWHOLD.
		this.AddDelegateToStateStart(BreathController.GameStates.START, new BreathController.DelegateVoid(this.ModulesPhaseStart));
		this.AddDelegateToStateUpdate(BreathController.GameStates.START, new BreathController.DelegateVoid(this.ModulesPhaseUpdate));
		this.AddDelegateToStateStart(BreathController.GameStates.RISE, new BreathController.DelegateVoid(this.ModulesPhaseStart));// phase 2
		this.AddDelegateToStateUpdate(BreathController.GameStates.RISE, new BreathController.DelegateVoid(this.ModulesPhaseUpdate));
		this.AddDelegateToStateStart(BreathController.GameStates.HOLD, new BreathController.DelegateVoid(this.ModulesPhaseStart));// phase 3
		// Modules are checked for completion at HOLD start, after their phase hooks have run, and
		// completed ones are deactivated at the following WAITDROP start.
		this.AddDelegateToStateStart(BreathController.GameStates.HOLD, new BreathController.DelegateVoid(this.ModuleCheckCompleteds));
		this.AddDelegateToStateUpdate(BreathController.GameStates.HOLD, new BreathController.DelegateVoid(this.ModulesPhaseUpdate));
		this.AddDelegateToStateStart(BreathController.GameStates.WAITDROP, new BreathController.DelegateVoid(this.ModulesPhaseStart));// phase 4
		this.AddDelegateToStateStart(BreathController.GameStates.WAITDROP, new BreathController.DelegateVoid(this.ModuleDeactivateCompleted));
		this.AddDelegateToStateUpdate(BreathController.GameStates.WAITDROP, new BreathController.DelegateVoid(this.ModulesPhaseUpdate));
		this.AddDelegateToStateStart(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.ModulesPhaseStart));// phase 5
		this.AddDelegateToStateUpdate(BreathController.GameStates.DROP, new BreathController.DelegateVoid(this.ModulesPhaseUpdate));
		this.AddDelegateToStateStart(BreathController.GameStates.LOWHOLD, new BreathController.DelegateVoid(this.ModulesPhaseStart));// phase 6
		this.AddDelegateToStateUpdate(BreathController.GameStates.LOWHOLD, new BreathController.DelegateVoid(this.ModulesPhaseUpdate));
	}

	protected override void InitDefaultDelegates(){
		// A press is accepted in WAITDROP and panning in DROP; a press moves on through
		// UpdateDrop, a release through UpdateLowHold, and a failed release returns through
		// UpdateWaitDrop.
		this.inputPressState = BreathController.GameStates.WAITDROP;
		this.inputPanState = BreathController.GameStates.DROP;
		this.press2Delegate = new BreathController.DelegateVoid (this.UpdateDrop);
		this.release2Delegate = new BreathController.DelegateVoid (this.UpdateLowHold);
		this.releaseFail2Delegate = new BreathController.DelegateVoid (this.UpdateWaitDrop);

		int stateIterator = 0;

		// Indices follow the game-state order; END has no start delegate and its end check is
		// null, so the state machine must not rely on it ending by itself.
		stateIterator = (int)GameStates.START;
		this.stateStartDelegates [stateIterator] = new BreathController.DelegateVoid (this.SetEnemyHoldTrue);
		stateIterator = (int)GameStates.RISE;
		// The first delegate at each index is set with =, which replaces whatever was there; later
		// ones use += so that they run after it in the same multicast delegate.
		this.stateStartDelegates [stateIterator] = new BreathController.DelegateVoid (this.OnRiseStart);
		this.stateStartDelegates [stateIterator] += new BreathController.DelegateVoid (this.SetEnemyHoldFalse);
		stateIterator = (int)GameStates.HOLD;
		this.stateStartDelegates [stateIterator] = new BreathController.DelegateVoid (this.OnHoldStart);
		stateIterator = (int)GameStates.WAITDROP;
		// WAITDROP start runs three handlers in this order: enemies are held, the end-of-game
		// check runs, then the breath indicator overlay is reset.
		this.stateStartDelegates [stateIterator] = new BreathController.DelegateVoid (this.SetEnemyHoldTrue);
		this.stateStartDelegates [stateIterator] += new BreathController.DelegateVoid (this.CheckEndGame);
		this.stateStartDelegates [stateIterator] += new BreathController.DelegateVoid (this.OnWaitDropStart);
		stateIterator = (int)GameStates.DROP;
		this.stateStartDelegates [stateIterator] = new BreathController.DelegateVoid (this.OnDropStart);
		this.stateStartDelegates [stateIterator] += new BreathController.DelegateVoid (this.TryVibrate);
		stateIterator = (int)GameStates.LOWHOLD;
		// PostInputCalculationsExhale runs first on LOWHOLD entry. pressTime was last reset at
		// DROP start, so at this point it still holds the time counted during DROP.
		this.stateStartDelegates [stateIterator] = new BreathController.DelegateVoid (this.PostInputCalculationsExhale);
		this.stateStartDelegates [stateIterator] += new BreathController.DelegateVoid (this.OnLowHoldStart);
		this.stateStartDelegates [stateIterator] += new BreathController.DelegateVoid (this.SetEnemyHoldFalse);


		stateIterator = (int)GameStates.COUNTDOWN;
		this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimer);
		stateIterator = (int)GameStates.START;
		this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimerAndDeath);
		stateIterator = (int)GameStates.RISE;
		this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimer);
		stateIterator = (int)GameStates.HOLD;
		this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimer);
		stateIterator = (int)GameStates.WAITDROP;
		// autoBreath is read only here. With it off, WAITDROP and DROP end on player input; with
		// it on, both end on their timers, and DROP can also end on death.
		if (!autoBreath) {
			this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.WaitPlayerInput);
		} else {
			this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimer);
		}
		stateIterator = (int)GameStates.DROP;
		if (!autoBreath) {
			this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.WaitPlayerInput);
		} else {
			this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimerAndDeath);
		}
		stateIterator = (int)GameStates.LOWHOLD;
		this.stateCheckEndDelegates [stateIterator] = new BreathController.DelegateBool (this.CheckTimerAndDeath);
		stateIterator = (int)GameStates.END;
		// END has no check, so the machine never leaves END through this table.
		this.stateCheckEndDelegates [stateIterator] = null;

		// Movement timescale is normal in RISE, HOLD and END and slow in DROP and LOWHOLD.
		// WAITDROP gets no default here; its added update handler sets the timescale to zero.
		stateIterator = (int)GameStates.COUNTDOWN;
		this.stateUpdateDelegates [stateIterator] = new BreathController.DelegateVoid (this.DoCountdownText);
		stateIterator = (int)GameStates.RISE;
		this.stateUpdateDelegates [stateIterator] = new BreathController.DelegateVoid (this.MoveTimescaleNormal);
		stateIterator = (int)GameStates.HOLD;
		this.stateUpdateDelegates [stateIterator] = new BreathController.DelegateVoid (this.MoveTimescaleNormal);
		stateIterator = (int)GameStates.DROP;
		this.stateUpdateDelegates [stateIterator] = new BreathController.DelegateVoid (this.MoveTimescaleSlow);
		stateIterator = (int)GameStates.LOWHOLD;
		this.stateUpdateDelegates [stateIterator] = new BreathController.DelegateVoid (this.MoveTimescaleSlow);
		stateIterator = (int)GameStates.END;
		this.stateUpdateDelegates [stateIterator] = new BreathController.DelegateVoid (this.MoveTimescaleNormal);
	}

	/// <summary>
	/// Records one breath, reads the calibrated inhale duration, and rates the press against the
	/// share of that duration the drop is expected to take.
	/// </summary>
	protected void PostInputCalculationsExhale(){
		SessionDataManager.PingBreathTaken(1);
		inhaleDuration = BreathingCalculator.GetInhaleDuration ();

		// pressTime covers only the drop fraction of a breath, so dividing by dropTimeFraction
		// scales it up to a full breath; for example, a 1.5 s press with a fraction of 0.5 gives 3
		// s, which is a strength of 1.0 against a 3 s inhale.
		float bufferPressTime = pressTime / dropTimeFraction;
		// Breath strength is only added in manual play; presses under autoBreath are still counted
		// and rated.
		if (!autoBreath) {
			BreathingCalculator.AddBreathStrength (bufferPressTime / inhaleDuration);
		}
		SendAnalyticsViewOnStart.SendEvent ("In-Game", "Full_Breath", false);
		timesPressed++;
		// The rating takes the signed difference between the actual and expected drop time; with
		// the numbers above that is 1.5 - 3 * 0.5 = 0.
		breathRating = PerfectRingController.EvalDoPerfect (pressTime - inhaleDuration * dropTimeFraction);
		// The rating is used as an index into perfectFeedbackRings, so it is checked against the
		// array bounds and for null first; a rating outside the array shows no ring.
		if (this.doFeedbackRing && breathRating >= 0 && breathRating < this.perfectFeedbackRings.Length && this.perfectFeedbackRings[breathRating] != null) {
			this.perfectFeedbackRings [breathRating].FadeIn (0.5f);
			this.perfectFeedbackRings [breathRating].FadeOut (0.5f);
			// Only rings that carry a ScalePulser component also pulse.
			if (this.perfectFeedbackRings [breathRating].GetComponent<ScalePulser> () != null) {
				this.perfectFeedbackRings [breathRating].GetComponent<ScalePulser> ().Pulse ();
			}
		}
	}

	protected void OnWaitDropStart(){
		// The overlay goes back to full scale each time WAITDROP starts.
		breathIndicator.SetOverlayScale (1f);
	}
}

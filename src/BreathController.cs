/*
 * Runs a frame-driven breathing cycle as a state machine: countdown, start, rise, hold,
 * wait-for-drop, drop, low hold, then back to start. The Update method that is current is stored
 * in updateDelegate, and Unity's Update calls it once per frame. On its first frame, each state
 * method sets gameState, loads timer and startTime, and fires that state's start delegates. On
 * every frame it counts timer down, runs the state's update delegates, and asks its check-end
 * delegate whether to switch updateDelegate to the next state. Other components register delegates
 * per state and read timing through the static singleton accessors.
 */
using Strings = LocalisationSystem.LocalisedStrings;
using UnityEngine;

public class BreathController : MonoBehaviour 
{
    /// <summary>
    /// Singleton instance, assigned in Awake and cleared in OnDestroy; the static S_ getters return
    /// fallback values while it is null.
    /// </summary>
    public static BreathController breathController;

    /// <summary>
    /// Values double as array indices: END is an alias of CHECKEVENTS (both 8) and ROUTEMODE is 9,
    /// so the per-state delegate arrays need 10 slots.
    /// </summary>
    public enum GameStates
    {
        READY,
        COUNTDOWN,
        START,
        RISE,
        HOLD,
        WAITDROP,
        DROP,
        LOWHOLD,
        CHECKEVENTS,
        END = CHECKEVENTS,
        ROUTEMODE
    };

    public delegate bool DelegateBool();
    public delegate void DelegateVoid();

    public int breathRating;
    /// <summary>
    /// Multipliers applied either to the calibrated inhale duration or to pressTime, depending on
    /// useCalibratedTime; with a 3 s inhale, hold lasts about 1.0 s and drop about 4.0 s.
    /// </summary>
    public float holdTimeFraction = 0.333f;
    public float dropTimeFraction = 1.333f;
    public float lowHoldTimeFraction = 0.667f;
    protected bool useCalibratedTime = true;

    /// <summary>
    /// timer counts down within the current state, startTime keeps the value it was loaded with,
    /// and pressTime accumulates only through IncrementPressTime or is overwritten by
    /// PressTimeToCalibrateTime.
    /// </summary>
    protected float pressTime, timer, startTime;
    protected GameStates gameState;

    /// <summary>
    /// Replacing updateDelegate is how a state hands control to the next one;
    /// updateDelegateNonState runs every frame after it, whatever the state.
    /// </summary>
    protected DelegateVoid updateDelegate = null;
    protected DelegateVoid updateDelegateNonState = null;
    /// <summary>
    /// Each array holds one multicast delegate per GameStates value, indexed by the enum cast to
    /// int; null entries are skipped.
    /// </summary>
    protected DelegateVoid[] stateStartDelegates = null;
    protected DelegateVoid[] stateUpdateDelegates = null;
    protected DelegateBool[] stateCheckEndDelegates = null;

    /// <summary>
    /// Compared against gameState by ValidPressState and ValidPanState to tell whether input is
    /// expected in the current state.
    /// </summary>
    protected GameStates inputPressState;
    protected DelegateVoid press2Delegate;
    protected GameStates inputPanState;
    protected DelegateVoid release2Delegate, releaseFail2Delegate;

    /// <summary>
    /// Consulted on entry to RISE, HOLD, DROP and LOWHOLD; when it returns true, that state's setup
    /// is skipped and returnToPrevDel becomes the update method.
    /// </summary>
    protected DelegateBool checkReturnToPrev;
    protected DelegateVoid returnToPrevDel;

    public static float S_GetTimer()
    {
        // -1 signals that no controller exists.
        if (breathController == null) return -1;
        return breathController.GetTimer();
    }

    public static GameStates S_GetState()
    {
        if (breathController == null) return GameStates.START;
        return breathController.gameState;
    }

    public static GameStates S_GetPanningState()
    {
        if (breathController == null) return GameStates.START;
        return breathController.inputPanState;
    }

    public static float S_GetDropTime()
    {
        // The literal 1.333 matches the default dropTimeFraction, but this fallback ignores
        // inspector values and the pressTime mode.
        if (breathController == null) return BreathingCalculator.GetInhaleDuration() * 1.333f;
        return breathController.DropTime();
    }

    public bool ValidPressState()
    {
        return inputPressState == gameState;
    }

    public bool ValidPanState()
    {
        return inputPanState == gameState;
    }

    public float GetStartTime()
    {
        return startTime;
    }

    public float GetTimer()
    {
        return timer;
    }

    public float GetPressTime()
    {
        return pressTime;
    }

    public float DropTime()
    {
        // Example: a 3 s inhale gives 3 × 1.333 ≈ 4.0 s of drop.
        if (useCalibratedTime)
            return BreathingCalculator.GetInhaleDuration() * dropTimeFraction;
        else
            return pressTime * dropTimeFraction;
    }

    public float HoldTime()
    {
        if (useCalibratedTime)
            return BreathingCalculator.GetInhaleDuration() * holdTimeFraction;
        else
            return pressTime * holdTimeFraction;
    }

    public float LowHoldTime()
    {
        // The calibrated branch still uses pressTime, divided by dropTimeFraction: pressTime 3
        // gives 0.667 × (3 / 1.333) ≈ 1.5 s.
        if (useCalibratedTime)
            return lowHoldTimeFraction * (pressTime / dropTimeFraction);
        else
            return pressTime * lowHoldTimeFraction;
    }

    public GameStates State()
    {
        return gameState;
    }

    /// <summary>
    /// Adds to the start delegates, just like the single-delegate AddDelegateToStateStart; +=
    /// appends, so delegates run in the order they were added.
    /// </summary>
    public void AddDelegateToState(GameStates state, DelegateVoid del)
    {
        if ( stateStartDelegates.Length <= (int)state)
        {
            Debug.LogError("invalid state " + state);
            return;
        }

        if (stateStartDelegates[(int)state] == null) { stateStartDelegates[(int)state] = del; }
        else { stateStartDelegates[(int)state] += del; }
    }
    /// <summary>
    /// With reset set, the existing chain for the state is discarded before the array's delegates
    /// are appended in order.
    /// </summary>
    public void AddDelegateToStateStart(GameStates state, DelegateVoid[] del, bool reset = false)
    {
        if (stateStartDelegates.Length <= (int)state)
        {
            Debug.LogError("invalid state " + state);
            return;
        }
        if (reset)
        {
            stateStartDelegates[(int)state] = null;
        }
        foreach (DelegateVoid d in del)
        {
            if (stateStartDelegates[(int)state] == null) { stateStartDelegates[(int)state] = d; }
            else { stateStartDelegates[(int)state] += d; }
        }
    }
    public void AddDelegateToStateStart(GameStates state, DelegateVoid del)
    {
        if (stateStartDelegates.Length <= (int)state)
        {
            Debug.LogError("invalid state " + state);
            return;
        }

        if (stateStartDelegates[(int)state] == null) { stateStartDelegates[(int)state] = del; }
        else { stateStartDelegates[(int)state] += del; }
    }
    public void AddDelegateToStateUpdate(GameStates state, DelegateVoid del)
    {
        if (stateUpdateDelegates.Length <= (int)state)
        {
            Debug.LogError("invalid state " + state);
            return;
        }

        if (stateUpdateDelegates[(int)state] == null) { stateUpdateDelegates[(int)state] = del; }
        else { stateUpdateDelegates[(int)state] += del; }
    }

    protected void OnDestroy()
    {
        if (breathController == this)
        {
            breathController = null;
        }
    }

    void Awake()
    {

        // One slot per enum value up to ROUTEMODE, so any state value indexes in range.
        stateStartDelegates = new DelegateVoid[(int)GameStates.ROUTEMODE + 1];
        stateCheckEndDelegates = new DelegateBool[(int)GameStates.ROUTEMODE + 1];
        stateUpdateDelegates = new DelegateVoid[(int)GameStates.ROUTEMODE + 1];

        inputPressState = GameStates.START;
        inputPanState = GameStates.RISE;

        // These bind to instance methods here, so they cannot be field initializers.
        press2Delegate = new DelegateVoid(UpdateRise);
        release2Delegate = new DelegateVoid(UpdateHold);
        releaseFail2Delegate = new DelegateVoid(UpdateStart);
        breathController = this;

        // WAITDROP is the only state given a built-in end check; it ends when timer reaches zero.
        // Other states advance only once a registered check-end delegate returns true.
        stateCheckEndDelegates[(int)GameStates.WAITDROP] = new DelegateBool(CheckTimer);


        // Hides the attached GUIText unless the dev menu is enabled.
        if (GlobalSettings.enableDevMenu == false && GetComponent<GUIText>() != null)
        {
            GetComponent<GUIText>().gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (updateDelegate != null) { updateDelegate(); }
        if (updateDelegateNonState != null) { updateDelegateNonState(); }
    }

    protected void DoStateDelegate(GameStates state)
    {
        // Out-of-range states are ignored silently here, whereas the Add methods log an error.
        if (stateStartDelegates == null || stateStartDelegates.Length <= (int)state) { return; }
        int stateNo = (int)state;
        if (stateStartDelegates[stateNo] != null) { stateStartDelegates[stateNo](); }
    }

    protected void DoUpdateStateDelegates(GameStates state)
    {
        if (stateStartDelegates == null || stateUpdateDelegates.Length <= (int)state) { return; }
        int stateNo = (int)state;
        if (stateUpdateDelegates[stateNo] != null) { stateUpdateDelegates[stateNo](); }
    }

    protected bool DoCheckEndStateDelegates(GameStates state)
    {
        if (stateStartDelegates == null || stateCheckEndDelegates.Length <= (int)state) { return false; }
        int stateNo = (int)state;
        if (stateCheckEndDelegates[stateNo] != null) { return stateCheckEndDelegates[stateNo](); }
        return false;
    }

    protected void UpdateCountDown()
    {

        // Entry runs on the first frame only, because gameState is set immediately; start
        // delegates fire before timer is loaded with 4, so at that moment they still see the
        // previous timer.
        if (gameState != GameStates.COUNTDOWN)
        {
            gameState = GameStates.COUNTDOWN;
            DoStateDelegate(gameState);
            startTime = timer = 4;
        }
        // Decrementing stops once timer is at or below -2, so it settles no more than one frame's
        // delta below -2.
        if(timer > -2.0f) { timer -= Time.deltaTime; }

        DoUpdateStateDelegates(gameState);

        // Do we move from countdown?
        if (DoCheckEndStateDelegates(gameState))
        {
            // The switch takes effect on the next frame, when UpdateStart runs its own entry
            // block.
            updateDelegate = new DelegateVoid(UpdateStart);
        }
    }

    protected void UpdateStart()
    {
        if (gameState != GameStates.START)
        {
            gameState = GameStates.START;
            DoStateDelegate(gameState);
            startTime = timer = 0;
        }

        if (timer > -2.0f) { timer -= Time.deltaTime; }

        DoUpdateStateDelegates(gameState);

        if (DoCheckEndStateDelegates(gameState))
        {
            updateDelegate = new DelegateVoid(UpdateRise);
        }
    }

    protected void UpdateRise()
    {
        if (gameState != GameStates.RISE)
        {
            gameState = GameStates.RISE;
            // gameState is already RISE at this point, so if returnToPrevDel is null the next
            // frame skips setup and continues with the previous state's timer.
            if (checkReturnToPrev!=null && checkReturnToPrev())
            {
                if (returnToPrevDel != null) updateDelegate = returnToPrevDel;
                return;
            }
            // Unlike COUNTDOWN, START and WAITDROP, timer is loaded before the start delegates
            // run, so they can read the new startTime.
            startTime = timer = BreathingCalculator.GetInhaleDuration();
            DoStateDelegate(gameState);
        }

        if (timer > -2.0f) { timer -= Time.deltaTime; }
        DoUpdateStateDelegates(gameState);
        if (DoCheckEndStateDelegates(gameState))
        {
            updateDelegate = new DelegateVoid(UpdateHold);
        }
    }

    protected void UpdateHold()
    {
        if (gameState != GameStates.HOLD)
        {
            gameState = GameStates.HOLD;
            if (checkReturnToPrev!=null && checkReturnToPrev())
            {
                if (returnToPrevDel != null) updateDelegate = returnToPrevDel;
                return;
            }

            if (useCalibratedTime)
            {
                startTime = timer = BreathingCalculator.GetInhaleDuration() * holdTimeFraction;
            }
            else
            {
                startTime = timer = pressTime * holdTimeFraction;
            }

            DoStateDelegate(gameState);
        }

        if (timer > -2.0f) { timer -= Time.deltaTime; }
        DoUpdateStateDelegates(gameState);
        if (DoCheckEndStateDelegates(gameState))
        {
            updateDelegate = new DelegateVoid(UpdateWaitDrop);
        }
    }

    protected void UpdateWaitDrop()
    {
        if (gameState != GameStates.WAITDROP)
        {
            gameState = GameStates.WAITDROP;
            DoStateDelegate(gameState);
            startTime = timer = 0;
            // Keeps startTime nonzero even though timer starts at zero, which makes CheckTimer end
            // this state on its first frame unless timer is changed.
            startTime = 0.00001f; //inf check
        }

        if (timer > -2.0f) { timer -= Time.deltaTime; }

        DoUpdateStateDelegates(gameState);

        if (DoCheckEndStateDelegates(gameState))
        {
            updateDelegate = new DelegateVoid(UpdateDrop);
        }
    }

    protected void UpdateDrop()
    {
        if (gameState != GameStates.DROP)
        {
            gameState = GameStates.DROP;
            if (checkReturnToPrev!=null && checkReturnToPrev())
            {
                if (returnToPrevDel != null) updateDelegate = returnToPrevDel;
                return;
            }
            if (useCalibratedTime)
            {
                startTime = timer = BreathingCalculator.GetInhaleDuration() * dropTimeFraction;
            }
            else
            {
                startTime = timer = pressTime * dropTimeFraction;
            }

            DoStateDelegate(gameState);
        }

        if (timer > -2.0f) { timer -= Time.deltaTime; }
        DoUpdateStateDelegates(gameState);
        if (DoCheckEndStateDelegates(gameState))
        {
            updateDelegate = new DelegateVoid(UpdateLowHold);
        }
    }

    protected void UpdateLowHold()
    {
        if (gameState != GameStates.LOWHOLD)
        {
            gameState = GameStates.LOWHOLD;
            if (checkReturnToPrev!=null && checkReturnToPrev())
            {
                if (returnToPrevDel != null) updateDelegate = returnToPrevDel;
                return;
            }
            if (useCalibratedTime)
            {
                // Uses the same formula as LowHoldTime, so the two stay in step.
                startTime = timer = lowHoldTimeFraction * (pressTime / dropTimeFraction);
            }
            else
            {
                startTime = timer = pressTime * lowHoldTimeFraction;
            }

        DoStateDelegate(gameState);
        }

        if (timer > -2.0f) { timer -= Time.deltaTime; }
        DoUpdateStateDelegates(gameState);
        if (DoCheckEndStateDelegates(gameState))
        {
            updateDelegate = new DelegateVoid(UpdateStart);
            // Zeroing timer here makes anything polling it before UpdateStart runs see zero.
            timer = 0; //Stop timer check
        }
    }
    /// <summary>
    /// No timer, update delegates or end check: the machine stays here until updateDelegate is
    /// replaced from elsewhere.
    /// </summary>
    protected void UpdateRouteMode()
    {
        if (gameState != GameStates.ROUTEMODE)
        {
            gameState = GameStates.ROUTEMODE;
            DoStateDelegate(gameState);
        }
    }

    /// <summary>
    /// Clearing updateDelegate halts the machine; nothing runs per state until a new update method
    /// is assigned.
    /// </summary>
    protected void Reset()
    {
        pressTime = 0;
        timer = 0;
        gameState = GameStates.READY;
        updateDelegate = null;
    }

    protected bool WaitPlayerInput()
    {
        return false;
    }

    protected bool CheckTimer()
    {
        // Returns true on the frame timer reaches or passes zero.
        if (timer <= 0.0f) return true;
        return false;
    }

    protected void IncrementPressTime()
    {
        pressTime += Time.deltaTime;
    }

    protected void ResetPressTime()
    {
        pressTime = 0;
    }

    protected void PressTimeToCalibrateTime()
    {
        pressTime = BreathingCalculator.GetInhaleDuration();
    }
    protected void SetValidPressToHoldOnZero()
    {
        // Moves press input from READY to HOLD once the countdown expires; it has no effect in any
        // other press state.
        if(timer <= 0.0f && inputPressState == GameStates.READY){
            inputPressState = GameStates.HOLD;
        }
    }
    protected void ResetValidPress()
    {
        inputPressState = GameStates.READY;
    }
    protected void MoveTimescaleSlow()
    {
        // MoveTowards limits each step to deltaTime × timescaleChangeRate, so with a rate of 2 at
        // 50 fps the scale moves at most 0.04 per frame.
        GlobalSettings.moveTimescale = Mathf.MoveTowards(GlobalSettings.moveTimescale, GlobalSettings.slowTimeScale, Time.deltaTime * GlobalSettings.timescaleChangeRate);
    }

    protected void MoveTimescaleZero()
    {
        // Heads for 0.01 rather than zero, so movement slows to a near-stop.
        GlobalSettings.moveTimescale = Mathf.MoveTowards(GlobalSettings.moveTimescale, 0.01f, Time.deltaTime * GlobalSettings.timescaleChangeRate);
    }

    protected void MoveTimescaleNormal()
    {
        GlobalSettings.moveTimescale = Mathf.MoveTowards(GlobalSettings.moveTimescale, 1.0f, Time.deltaTime * GlobalSettings.timescaleChangeRate);
    }
}

/*
 * Runs breath calibration as a breath state machine. InitDefaultDelegates and then InitDelegates
 * fill the per-state start, end-check and update delegate tables. The touch press and release
 * callbacks switch updateDelegate to drop, to low hold, or back to wait-drop. Each completed
 * exhale counts a press, adds its pressTime to totalTime and steps the plant, wind and star
 * animations. Once three exhales are done, the next START phase hides the indicator, stores
 * GetBPM() with the breathing calculator and hands control to the opening controller. StartGame
 * resets the counters and rebuilds the tables before each run.
 */
using UnityEngine;

public class NewCalibrateController : BreathController {
  public NewOpeningController noc;
  public PlayerTouchController touchController;
  public PlayerController breathIndicator;
  public FadeMeInOut BIBG;
  public DialogBubbleController dbc;
  public FloatySprite promptBreatheIn;
  public FloatySprite promptBreatheOut;
	public FadeMeInOut promptHoldBreath;
  public FadeMeInOut promptRelease;
  public FadeMeInOut[] stars;
  public AnimatorTriggerer[] plants;
  public RotaterController throbber;
  public FadeMeInOut throbberFMIO;
  public AnimatorTriggerer windFX;
  public AnimatorTriggerer boatSails;
  public AnimatorTriggerer cloudGuy;
  public AnimatorTriggerer exhaleFX;
  public AnimatorTriggerer inhaleFX;
  public AnimatorTriggerer fingerIcon;
  
  /// <summary>
  /// True once this exhale's star has been removed during DROP, so OnLowHoldStart does not remove
  /// it a second time.
  /// </summary>
  protected bool removeStarFlag;
  /// <summary>
  /// Count of completed exhales, raised at the start of LOWHOLD. It indexes the stars and
  /// animations and is the divisor in GetBPM.
  /// </summary>
  protected int timesPressed;
  protected bool canInteract;
  /// <summary>
  /// Sum of pressTime over the completed exhales.
  /// </summary>
  protected float totalTime;

  /// <summary>
  /// Average press length is taken as the drop phase and scaled up to a full cycle by the phase
  /// fractions. For example, 12 s over 3 presses gives 4 s; with hold, drop and low-hold fractions
  /// of 0.5, 1 and 0.5 the cycle is 4*3/1 = 12 s, which is 5 BPM. The shown call happens only after
  /// at least three presses, so the divisor is nonzero.
  /// </summary>
  public float GetBPM() {
    return 60f/((totalTime/timesPressed)*(1f+holdTimeFraction+dropTimeFraction+lowHoldTimeFraction)/dropTimeFraction);
  }

	public void OnPressPlayer() {
    // Ignored unless interaction is on and ValidPressState passes; inputPressState is WAITDROP.
    if( !canInteract || !ValidPressState() ) { return; }
    updateDelegate = press2Delegate;
    if( cloudGuy != null ) { 
      cloudGuy.BoolPlayFalse( "Hold" );
    }
  }

  public void OnReleasePlayer() {
    if( !canInteract || !ValidPanState() ) { return; }
    // A release after less than 1 s of pressTime fails. The state goes back to wait-drop, and the
    // plants, wind, sails and cloud return to their idle or hold animations. Otherwise the state
    // moves to low hold.
    if( ValidReleaseInput() ) { 
      updateDelegate = release2Delegate;
    }
    else { 
      updateDelegate = releaseFail2Delegate;
      breathIndicator.SetOverlayScale( 1f );

      if( plants != null ) { foreach( AnimatorTriggerer at in plants ) { at.TriggerStr( "Idle" ); } }
      if( windFX != null ) { windFX.TriggerStr( "Idle" ); }
      if( boatSails != null ) { boatSails.BoolPlayFalse(); }

      cloudGuy.BoolPlayFalse( "Exhale" );
      cloudGuy.BoolPlayTrue( "Hold" );
      exhaleFX.BoolPlayFalse();
    }
  }

  public void StartGame() {
    gameObject.SetActive( true );
    // Stars are shown again only when an earlier run left presses counted.
    if( timesPressed > 0 ) {
      StunStarsOn();
    }
    timesPressed = 0;
    totalTime = 0;

    EnemyController.s_quickLaserMode = false;
    gameState = BreathController.GameStates.READY;
    EnemyController.s_waitForDespawn = true;
    // InitDelegates, called two lines below, sets useCalibratedTime back to true, so true is the
    // final value.
    useCalibratedTime = false;
		// Order matters: the defaults assign the tables with '=', and InitDelegates then adds its
		// handlers on top.
		InitDefaultDelegates();
		InitDelegates();
    PlayerController.S_Reset();
    updateDelegate = new BreathController.DelegateVoid( UpdateStart );

    canInteract = true;

    if( plants != null ) {
      foreach( AnimatorTriggerer at in plants ) {
        Animator animCurr = at.GetComponent<Animator>();
        // Restarts each plant animation at a random normalized time between 0 and 1 with a 0.1 s
        // fade, so the plants are out of step.
        float randTime = Random.Range( 0.0f, 1.0f );
        animCurr.CrossFade( 0, 0.1f, 0, randTime );
      }
    }

    // Seeds the calculator with a 3 s calibrated time before any press has been measured.
    BreathingCalculator.SetCalibratedTime( 3f );

    
  }

  void Start() {
    if( touchController != null ) {
      touchController.AddPressDelegate( new GlobalSettings.DelegateVoid( OnPressPlayer ) );
      touchController.AddReleaseDelegate( new GlobalSettings.DelegateVoid( OnReleasePlayer ) );
    }

    if( plants != null ) {
      foreach( AnimatorTriggerer at in plants ) {
        Animator animCurr = at.GetComponent<Animator>();
        // Gives each plant a playback speed within ±10%.
        animCurr.speed = Random.Range( 0.9f, 1.1f );
      }
    }
  }

  protected void InitDelegates() {
    useCalibratedTime = true;

    AddDelegateToStateUpdate( GameStates.WAITDROP, new DelegateVoid( MoveTimescaleZero ) );
    AddDelegateToStateStart( GameStates.DROP, new DelegateVoid( ResetPressTime ) );
    AddDelegateToStateUpdate( GameStates.DROP, new DelegateVoid( UpdateRemoveStarsTimer ) );
    AddDelegateToStateUpdate( GameStates.DROP, new DelegateVoid( IncrementPressTime ) );
  }

	protected void InitDefaultDelegates() { 
		// A press is accepted in WAITDROP and a release in DROP. A press leads to UpdateDrop, a
		// long enough release to UpdateLowHold, and a short release back to UpdateWaitDrop.
		inputPressState = GameStates.WAITDROP;
		inputPanState = GameStates.DROP;
		press2Delegate = new DelegateVoid( UpdateDrop );
		release2Delegate = new DelegateVoid( UpdateLowHold );
    releaseFail2Delegate = new DelegateVoid( UpdateWaitDrop );
		int idx;
    
    idx = (int)GameStates.START; 
    stateStartDelegates[idx] = new DelegateVoid( OnStartPhase );
    idx = (int)GameStates.RISE;
    stateStartDelegates[idx] = new DelegateVoid( OnRiseStart );
    idx = (int)GameStates.HOLD;
    stateStartDelegates[idx] = new DelegateVoid( OnHoldStart );
    idx = (int)GameStates.WAITDROP;
    stateStartDelegates[idx] = new DelegateVoid( OnWaitDropStart );
    idx = (int)GameStates.DROP;
    stateStartDelegates[idx] = new DelegateVoid( OnDropStart );
    stateStartDelegates[idx] += new DelegateVoid( TryVibrate );
    idx = (int)GameStates.LOWHOLD;
    // PostInputCalculationsExhale runs before OnLowHoldStart, so timesPressed is already raised
    // there: it is 1 after the first exhale.
    stateStartDelegates[idx] = new DelegateVoid( PostInputCalculationsExhale );
    stateStartDelegates[idx] += new DelegateVoid( OnLowHoldStart );
		idx = (int)GameStates.CHECKEVENTS;
		
    idx = (int)GameStates.START;
    stateCheckEndDelegates[idx] = new DelegateBool( CheckTimer );
    idx = (int)GameStates.RISE;
    stateCheckEndDelegates[idx] = new DelegateBool( CheckTimer );
    idx = (int)GameStates.HOLD;
    stateCheckEndDelegates[idx] = new DelegateBool( CheckTimer );
    idx = (int)GameStates.WAITDROP;
    // WAITDROP and DROP end through WaitPlayerInput rather than CheckTimer.
    stateCheckEndDelegates[idx] = new DelegateBool( WaitPlayerInput );
    idx = (int)GameStates.DROP;
    stateCheckEndDelegates[idx] = new DelegateBool( WaitPlayerInput );
    idx = (int)GameStates.LOWHOLD;
    stateCheckEndDelegates[idx] = new DelegateBool( CheckTimer );
    idx = (int)GameStates.CHECKEVENTS;
    stateCheckEndDelegates[idx] = null;

    idx = (int)GameStates.START;
    idx = (int)GameStates.RISE;
    stateUpdateDelegates[idx] = new DelegateVoid( MoveTimescaleNormal );
    idx = (int)GameStates.HOLD;
    stateUpdateDelegates[idx] = new DelegateVoid( MoveTimescaleNormal );
    idx = (int)GameStates.WAITDROP;
    // WAITDROP gets no default update here; InitDelegates later adds MoveTimescaleZero to it.
    idx = (int)GameStates.DROP;
    stateUpdateDelegates[idx] = new DelegateVoid( UpdateBreathOutPrompt );
    stateUpdateDelegates[idx] += new DelegateVoid( MoveTimescaleSlow );
    idx = (int)GameStates.LOWHOLD;
    stateUpdateDelegates[idx] = new DelegateVoid( MoveTimescaleSlow );
    idx = (int)GameStates.CHECKEVENTS;
    stateUpdateDelegates[idx] = new DelegateVoid( MoveTimescaleNormal ); // one last frame
  }

  protected void PostInputCalculationsExhale() {
    SessionDataManager.PingBreathTaken( 1 );
    timesPressed += 1;
  }

  protected void OnStartPhase() {
    if( dbc != null ) {
      dbc.FadeOut( 0.2f );
      if( cloudGuy != null ) {
        cloudGuy.BoolPlayFalse( "Talk" );
      }
    }
    
    // Three completed exhales finish calibration. This check runs at the START phase that follows
    // the third low hold.
    if( timesPressed >= 3 ) {
      breathIndicator.Reset();
      BIBG.FadeOut( 0.5f );
      gameObject.SetActive( false );
      BreathingCalculator.SetBPM( GetBPM() );
      noc.OnCalibrateEnd();
    }
  }

  protected void OnRiseStart() {
    breathIndicator.StartRiseAnim( BreathingCalculator.GetInhaleDuration() );

    if( BIBG != null ) { BIBG.FadeIn( 0.5f ); }
    if( promptBreatheIn != null ) { 
      promptBreatheIn.FadeIn( 0.2f ); 
      promptBreatheIn.Rise( false );
    }

    cloudGuy.BoolPlayTrue( "Inhale" );
    inhaleFX.BoolPlayTrue();
  }

  protected void OnHoldStart() {
    breathIndicator.StartHold( timer );
    if( promptBreatheIn != null ) { 
      promptBreatheIn.FadeOut( 0.2f );
      promptBreatheIn.Still();
    }
		if( promptHoldBreath != null ) { promptHoldBreath.FadeIn( 0.2f ); }

    cloudGuy.BoolPlayFalse( "Inhale" );
    inhaleFX.BoolPlayFalse();
  }

  protected void OnWaitDropStart() {
    breathIndicator.StartDrop( 0 );
		if( promptHoldBreath != null ) { promptHoldBreath.FadeOut( 0.5f ); }

		if( promptBreatheOut != null && promptBreatheOut.GetFMIO().GetIsIn() ) { 
      promptBreatheOut.FadeOut( 0.5f );
      promptBreatheOut.Still();
    }

    dbc.ShowText( "Touch the screen while you breathe out" );
    cloudGuy.BoolPlayTrue( "Talk" );
    if( fingerIcon != null ) { fingerIcon.BoolPlayTrue(); }
  }

  protected void OnDropStart() {
    breathIndicator.StartDrop( timer );
		if( promptBreatheOut != null ) { 
      promptBreatheOut.FadeIn( 0.5f );
      promptBreatheOut.Sink( false );
    }
    dbc.FadeOut( 0.2f );
    cloudGuy.BoolPlayFalse( "Talk" );

    if( plants != null ) {
      foreach( AnimatorTriggerer at in plants ) {
        // timesPressed still holds the count before this exhale, so the first exhale plays Blow1
        // and Wind1 and the third plays Blow3.
        if( timesPressed < 2 ) {
          at.TriggerStr( "Blow" + (timesPressed+1) );
        }
        else {
          at.TriggerStr( "Blow3" );
        }
      }
    }
    if( windFX != null ) { windFX.TriggerStr( "Wind" + (timesPressed+1) ); }

    removeStarFlag = false;
    if( boatSails != null ) { boatSails.BoolPlayTrue(); }

    cloudGuy.BoolPlayTrue( "Exhale" );
    exhaleFX.BoolPlayTrue();

    if( fingerIcon != null ) { fingerIcon.BoolPlayFalse(); }
  }

  protected void OnLowHoldStart() {
    SendAnalyticsViewOnStart.SendEvent( "In-Game", "Full_Breath_Calibration", true );
    SendAnalyticsViewOnStart.SendFullBreathPing();
    
    breathIndicator.StartLowHold( timer );
    if( promptBreatheOut != null ) { 
      promptBreatheOut.FadeOut( 0.2f );
      promptBreatheOut.Still();
    }

    // Removes this exhale's star if the halfway check in DROP did not. timesPressed has already
    // been raised, so the index is one less.
    if( !removeStarFlag ) {
      StunStarsOff( timesPressed-1 );
    }

    if( promptRelease != null && promptRelease.GetIsIn() ) { promptRelease.FadeOut( 0.5f ); }
    // Spoken feedback after the first and second exhales. The third exhale has no message, because
    // the next START phase ends calibration.
    switch( timesPressed ) {
    case 1:
      dbc.ShowText( "Nearly got it. Try again." ); 
      cloudGuy.BoolPlayTrue( "Talk" );
      break;
    case 2:
      dbc.ShowText( "One more time." );
      cloudGuy.BoolPlayTrue( "Talk" );
      break;
    }
    // Adds this exhale's pressTime to the total that GetBPM averages.
    totalTime += pressTime;

    if( plants != null ) { foreach( AnimatorTriggerer at in plants ) { at.TriggerStr( "Idle" ); } }
    if( windFX != null ) { windFX.TriggerStr( "Idle" ); }
    if( boatSails != null ) { boatSails.BoolPlayFalse(); }
    
    cloudGuy.BoolPlayFalse( "Exhale" );
    exhaleFX.BoolPlayFalse();
  }

  protected void TryVibrate() {
		if( GlobalSettings.vibrate != 0 ) { Handheld.Vibrate(); }
  }

  protected bool ValidReleaseInput() {
    // A press must last at least 1 s; shorter releases count as failed.
    if( pressTime < 1f ) { return false; }
    return true;
  }

  protected void UpdateBreathOutPrompt() {
    if( timer < 0.2f && promptBreatheOut != null && promptBreatheOut.GetFMIO().GetIsIn() ) { 
      promptBreatheOut.FadeOut( 0.5f ); 
      promptBreatheOut.Still();
    }
    // The release prompt fades in once timer is below 70% of startTime, for example below 2.1 when
    // startTime is 3.
    if( timer < startTime*0.7f ) { 
      if( promptRelease != null && !promptRelease.GetIsIn() ) { promptRelease.FadeIn( 0.2f ); }
    }
  }

  protected void UpdateRemoveStarsTimer() {
    // Removes this exhale's star once timer is at most half of startTime. The flag limits this to
    // once per drop.
    if( removeStarFlag || timer > startTime*0.5f ) { return; }
    StunStarsOff( timesPressed );
    removeStarFlag = true;
  }

  protected void StunStarsOff( int idx ) {
    if( stars == null ) { return; }
    if( stars[idx] != null ) {
      stars[idx].GetComponent<AnimatorTriggerer>().TriggerStr( "Leave" + (idx+1) );
    }
  }

  protected void StunStarsOn() {
    if( stars == null ) { return; }
    foreach( FadeMeInOut fmio in stars ) {
      AnimatorTriggerer at = fmio.GetComponent<AnimatorTriggerer>();
			// Resets every star's animator to Star1.
			at.Reset( "Star1" );
    }
  }

  protected void ThrobberSlowdown() {
    // Only presses up to 2.5 s change the speed, and it falls linearly: 180 at 1 s and 120 at 2.5
    // s (180 - 1.5*40).
    if( pressTime > 2.5f ) { return; }
    throbber.StartRotate( 180f - (pressTime-1f)*40f );
  }
}

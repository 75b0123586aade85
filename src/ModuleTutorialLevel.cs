/*
 * Tutorial variant of the finish-line module, driven by the parent breath controller's phase
 * callbacks. Each low hold decides the round: reaching the finish sets canEnd, and the next
 * wait-drop phase loads sceneOnEnd. A miss instead drops the score, scatters coins and asks the
 * tutorial controller for a redo, and after the first hold it also reverts the level. Update
 * copies the buffered score and multiplier from the win-condition controller into the text fields
 * each frame.
 */
using UnityEngine;

public class ModuleTutorialLevel : ModuleFinishLine {
  public TutorialLevelController tutorialLevelCon;
  public string sceneOnEnd = "Level_1_ex";
  
  /// <summary>
  /// Set only in OnLowHoldBegin from hasReachedFinish. IsCompleted and OnWaitDropBegin read it.
  /// </summary>
  protected bool canEnd;
  /// <summary>
  /// Becomes true at the first hold. A miss before that asks for a redo but does not call
  /// DoRevertTut.
  /// </summary>
  protected bool hasStarted;
  protected bool reverting;
  public override void FirstActivate() {
    reverting = false;
    boat.OnHoldPhase();
    scrollSpdCurr = scrollSpdStart = GlobalSettings.bgScrollSpeed;
    Debug.Log( "FIRST ACTIVATE " + scrollSpdStart );
  }
  public override bool IsCompleted() {
    if( !canEnd ) { return false; }
    return true;
  }
  public override void OnRiseBegin() {
    ResettingStart();
    CalcSpawnTime( true );
    if( dropSpawn ) { 
      boat.Reset( GetTimer() + parentBController.HoldTime(), false );
    }
    if( inhaleClouds != null ) { inhaleClouds.TriggerStart(); }
  }
  public override void OnRiseUpdate() {
    if( dropSpawn ) {
      UpdateSpawnNearEnd();
    }
  }
  public override void OnHoldBegin() {
    hasStarted = true;
    finishLine.scrollingOut = false;
    finishLine.move = false;
    finishLine.Reposition( BreathingCalculator.GetInhaleDuration() );
    finishLine.Reposition( parentBController.DropTime() );
    boat.Reset( GetTimer(), false );
    if( !dropSpawn ) { spawnFlag = false; }
    hasReachedFinish = false;
  }
  public override void OnHoldUpdate() {
    UpdateSpawnNearEnd();
  }
  public override void OnWaitDropBegin() {
    WaitInputStart();
    finishLine.Reposition( parentBController.DropTime() );
    if( windFlowSpawner != null ) { windFlowSpawner.StopStaggeredSpawn(); }
    // canEnd comes from the previous low hold, so a successful round ends the tutorial at the next
    // wait-drop, after the finish line has been repositioned.
    if( canEnd ) { SceneLoader.LoadScene( sceneOnEnd, true ); }
  }
  public override void OnDropBegin() {
    InputStart();
    if( windFlowSpawner != null ) {
      windFlowSpawner.DoStaggeredSpawn( Random.Range( 2, 4 ), GetTimer() );
    }
  }
  public override void OnDropUpdate() {
    InputUpdate();
    UpdateBoardMove();

  }
  public override void OnLowHoldBegin() {
    // Counts the round before the result is judged, so a failed round still uses up one of
    // roundsLeft.
    ++moduleTurn;
    --roundsLeft;
    internalBRating = parentBController.breathRating;
    if( currBoard != null ) {
      currBoard.MoveToOffscreen( GetTimer() );
    }
    if( windFlowSpawner != null ) { windFlowSpawner.StopStaggeredSpawn(); }

    // A reached finish moves the score to the top. A miss drops the score off and scatters coins.
    if( hasReachedFinish ) {
      finishLine.DoMoveScoreToTop( GetTimer() );
    } else {
      finishLine.DoScoreDropOff( GetTimer() );
      DoCoinScatter();
    }
    
    canEnd = hasReachedFinish;
    if( !canEnd ) {
      obstacleSpawner.nextSpawn = 0;
      tutorialLevelCon.AskRedo();
    }

    if( hasStarted && !canEnd ) {
      DoRevertTut();
    }
  }

  public override void OnStartBegin() {
  }

  public override void OnLowHoldUpdate() {

  }

  protected void Update() {
    if( currScore != WinConController.CurrScoreBuffer() ) {
      currScore = WinConController.CurrScoreBuffer();
      textScore.text = currScore.ToString();
    }
    if( currMultiplier != WinConController.Multiplier() ) {
      currMultiplier = WinConController.Multiplier();
      textMultiplier.text = "x" + currMultiplier.ToString();
    }

    // The top score animates toward the real score over 0.5 s only when a parent controller exists
    // and the state is not RISE. The buffered score and multiplier above refresh in any state.
    if( parentBController != null && currRealScore != WinConController.CurrScore() 
      && parentBController.State() != BreathController.GameStates.RISE ) {
      currRealScore = WinConController.CurrScore();
      textScoreTop.RunNum( currRealScore, 0.5f );
    }
  }

  protected void DoRevertTut() {
    // Blocks input and unhooks the controller's update delegate before flagging the revert, then
    // replays the rise visuals: clouds start and the boat resets to the current timer.
    parentBController.canInteract = false;
    parentBController.UnhookUpdateDelegate();
    reverting = true; 
    // The missed coin scrolls on out of reach, as it does at the rise.
    finishLine.scrollingOut = true;
    if( inhaleClouds != null ) { inhaleClouds.TriggerStart(); }
    boat.Reset( GetTimer(), false );
  }
}

/*
 * Runs a first-launch breathing tutorial as a two-segment phase machine driven by Update. Each
 * NextPhase call dispatches on segment and advances currPhase, starting that phase's animations,
 * sounds and dialog. A phase either waits for a tap routed through OnClick, or sets a timer that
 * UpdateTimer counts down before calling NextPhase again. A second delegate, checkUpdates, runs
 * side checks on its own checkTimer: a countdown display, or a sinking check during the practice
 * exhale that jumps to a retry branch. The static runningFirstLoad flag, set in Awake and cleared
 * when play begins, decides whether Start launches the sequence.
 */
using UnityEngine;
using UnityEngine.UI;
public class NewNewFirstLoad : MonoBehaviour
{
    public bool debugMode;

    public GameStarter gameStarter;
    public PlayerController breathIndicator;
    public FadeMeInOut BIBG;
    public AnimatorTriggerer animClouds;
    public CloudsScroller greyClouds;
    public InLevelClaude inLvlClaude;
    public AnimatorTriggerer cloudGuy;
    public DialogBubbleController dialogBubble;
    public GameObject tutorialFinger;
    public PlayerBoatMovement playerBoat;
    public AnimatorTriggerer exhaleFX;
    public AnimatorTriggerer inhaleFX;
    public Text countdownText;
    public GameObject prefab;
    public ScrollPanelBase menuBtn;

    protected BoardSplineMover currBoard;
    public FinishLine finishCoin;

    /// <summary>
    /// Static, so all instances and HasTutorial share one value; Awake only ever sets it, and only
    /// segment 1 phase 7 clears it.
    /// </summary>
    public static bool runningFirstLoad = false;

    /// <summary>
    /// Chooses the NextPhaseSegment method NextPhase calls: 0 for the breathing demo, 1 for the
    /// boat practice, -1 once finished, after which NextPhase does nothing.
    /// </summary>
    protected int segment;
    /// <summary>
    /// Starts at -1 because each NextPhaseSegment method increments it before its switch, so the
    /// first call runs phase 0; setting it to 99 makes the next call run the death branch at 100.
    /// </summary>
    protected int currPhase = -1;

    protected float timer;
    /// <summary>
    /// Separate from timer and only decremented while checkUpdates is set, so a check can outlast
    /// the phase that started it.
    /// </summary>
    protected float checkTimer;
    /// <summary>
    /// Phases assign UpdateTimer here rather than add it, so a new timed phase replaces any timer
    /// still pending, as when a sinking cuts the exhale short.
    /// </summary>
    protected GlobalSettings.DelegateVoid updateDelegate;

    /// <summary>
    /// True only in phases with no wait time, so taps are ignored while a phase timer runs.
    /// </summary>
    protected bool canTap;

    protected GlobalSettings.DelegateVoid checkUpdates;

    public static bool HasTutorial()
    {
        return runningFirstLoad;
    }

    /// <summary>
    /// Does not reset segment, so it restarts from phase 0 of the current segment, and does nothing
    /// once segment is -1.
    /// </summary>
    public void StartSequence()
    {
        gameObject.SetActive(true);
        currPhase = -1;
        updateDelegate = null;
        NextPhase();
    }

    public void OnClick()
    {
        if (canTap)
        {
            NextPhase();
        }
    }

    void Awake()
    {
        if (PlayerMetaData.IsFirstTime() || debugMode)
        {
            runningFirstLoad = true;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (runningFirstLoad || debugMode)
        {
            menuBtn.PutOut();

            // Subtracting the world x from the position puts the countdown text at x = 0 while
            // keeping its y and z.
            countdownText.transform.position -= Vector3.right * countdownText.transform.position.x;
            countdownText.text = string.Empty;

            exhaleFX.gameObject.SetActive(true);
            dialogBubble.gameObject.SetActive(true);

            // Every press reaches OnClick through this delegate; OnClick filters them with canTap.
            PlayerTouchController.GetPTC().AddPressDelegate(new GlobalSettings.DelegateVoid(OnClick));
            NextPhase();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // checkTimer only runs down while a check is registered, and it runs before the check so that
        // each check sees this frame's elapsed time.
        if (checkUpdates != null)
        {
            checkTimer -= Time.deltaTime;
            checkUpdates();
        }
        if (updateDelegate != null)
        {
            updateDelegate();
        }
    }

    /// <summary>
    /// Updates the timer and proceeds to the next phase when finished
    /// </summary>
    protected void UpdateTimer()
    {
        timer -= Time.deltaTime;
        if(timer <= 0)
        {
            // Removes itself before NextPhase, so a timed next phase puts it back with a fresh
            // timer and a tap phase leaves no timer running.
            updateDelegate -= UpdateTimer;
            NextPhase();
        }
    }

    /// <summary>
    /// Proceeds tot he next phase
    /// </summary>
    protected void NextPhase()
    {
        switch(segment)
        {
            case 0:
                NextPhaseSegment_0();
                break;
            case 1:
                NextPhaseSegment_1();
                break;
            default:
                break;
        }
    }

    protected void NextPhaseSegment_0()
    {
        // Setup the phases
        currPhase++;
        // A negative wait marks a phase that waits for a tap instead of a timer.
        float waitTime = -1f;
        switch (currPhase)
        {
            case 0:
                inLvlClaude.MoveIn(1f);
                playerBoat.Reset(0f, true);
                waitTime = 1f;
                break;
            case 1:
                dialogBubble.ShowText("Welcome!");
                cloudGuy.BoolPlayTrue("Talk");
                break;
            case 2:
                dialogBubble.ShowText("Breathing in Flowy is simple.\nCopy me!");
                break;
            case 3:
                cloudGuy.BoolPlayFalse("Talk");
                dialogBubble.FadeOut(0.2f);
                waitTime = 0.1f;
                break;
            case 4:
                BIBG.FadeIn(0.5f);
                // Both timers start at 3, so the countdown text clears as this phase's wait ends
                // and the inhale begins.
                checkTimer = waitTime = 3f;
                checkUpdates += UpdateCountdown;
                break;
            // The four breath phases last 2 + 1 + 2.6667 + 1.3333 = 7 seconds, and each length is
            // also passed to the breath indicator as its animation time.
            case 5: //--- INHALE ---
                waitTime = 2f;
                cloudGuy.BoolPlayTrue("Inhale");
                inhaleFX.BoolPlayTrue();
                animClouds.TriggerStart();
                greyClouds.StartScroll(waitTime);
                breathIndicator.StartRiseAnim(waitTime);
                SoundManager.PlayInhale();
                break;
			case 6: //--- HOLD ---
                cloudGuy.BoolPlayFalse("Inhale");
                waitTime = 1f;
                breathIndicator.StartHold(waitTime);
                inhaleFX.BoolPlayFalse();
                SoundManager.StopInhale();
                break;
            case 7: //--- EXHALE ---
                cloudGuy.BoolPlayTrue("Exhale");
                waitTime = 2.6667f;
                breathIndicator.StartDrop(waitTime);
                exhaleFX.BoolPlayTrue();
                SoundManager.PlayExhale();
                break;
			case 8: //--- EMPTY ---
                cloudGuy.BoolPlayFalse("Exhale");
                waitTime = 1.3333f;
                breathIndicator.StartLowHold(waitTime);
                exhaleFX.BoolPlayFalse();
                SoundManager.StopExhale();
                break;
            case 9:
                dialogBubble.ShowText("Simple!\nNow let's put our breath to use!");
                cloudGuy.BoolPlayTrue("Talk");
                break;
            case 10:
                dialogBubble.ShowText("When I blow out, I'll blow this boat along. Make sure it doesn't crash!");
                break;
            default:
                // Reached at phase 11; it switches to segment 1 and runs its phase 0 directly,
                // then returns so segment 1's own wait setup is not overwritten below.
                dialogBubble.FadeOut(0.2f);

                currPhase = -1;
                segment = 1;
                NextPhaseSegment_1();
                return;
        }

        // Wait or proceed
        if (waitTime <= 0f)
        {
            canTap = true;
            dialogBubble.SetTapFMIO(true);
        }
        else
        {
            dialogBubble.SetTapFMIO(false);
            updateDelegate = UpdateTimer;
            timer = waitTime;
            canTap = false;
        }
    }


    protected void NextPhaseSegment_1()
    {
        // Setup the phases
        currPhase++;
        float waitTime = -1f;
        switch (currPhase)
        {
            case 0:
                // CheckDies treats health at or below zero as a sinking, so health is restored
                // here on every attempt.
                playerBoat.Reset(3f, true);
                playerBoat.health = 1;
                cloudGuy.BoolPlayFalse("Talk");
                checkTimer = waitTime = 3f;
                // Added with +=, while phase 3 assigns CheckDies outright, replacing any check
                // still registered.
                checkUpdates += UpdateCountdown;
                break;
            case 1:
                waitTime = 2f;
                cloudGuy.BoolPlayTrue("Inhale");
                inhaleFX.BoolPlayTrue();
                animClouds.TriggerStart();
                greyClouds.StartScroll(waitTime);
                breathIndicator.StartRiseAnim(waitTime);
                // Runs on every retry too, since the death branch leads back to phase 0, so each
                // attempt instantiates a fresh copy of the prefab.
                SpawnTutLevel();
                SoundManager.PlayInhale();
                break;
            case 2:
                waitTime = 1f;
                inLvlClaude.MoveExhale(waitTime);
                cloudGuy.BoolPlayFalse("Inhale");
                breathIndicator.StartHold(waitTime);
                inhaleFX.BoolPlayFalse();
                playerBoat.Reset(1f, false);
                SoundManager.StopInhale();
                break;
            case 3:
                // During the practice exhale, checkTimer covers the 2.6667 s exhale plus the 1.3333 s
                // low hold (4 s in total). This means CheckDies keeps watching for a sinking until
                // the low hold ends, while the phase timer still advances after the exhale alone.
                checkTimer = waitTime = 2.6667f;
                finishCoin.Reposition(1f);
                // SpawnTutLevel leaves the finish coin with move false; it is switched on here for
                // the practice exhale.
                finishCoin.move = true;
                finishCoin.StartBreathTimer(waitTime);
                inLvlClaude.StartExhale(waitTime);
                checkTimer += 1.3333f;
                breathIndicator.StartDrop(waitTime);
                playerBoat.StartMove(ModuleFinishLine.TYPE.FLICK, false);
                tutorialFinger.gameObject.SetActive(true);
                checkUpdates = CheckDies;
                SoundManager.PlayExhale();
                break;
            case 4:
                waitTime = 1.3333f;
                breathIndicator.StartLowHold(waitTime);
                SoundManager.StopExhale();
                break;
            case 5:
                waitTime = 1f;
                inLvlClaude.MoveInhale(waitTime);
                playerBoat.StopMovement();
                inLvlClaude.StopExhale();
                break;
            case 6: 
                dialogBubble.ShowText("Great!\nKeep the boat going as long as you can!");
                cloudGuy.BoolPlayTrue("Talk");
                countdownText.transform.localPosition -= Vector3.right * countdownText.transform.localPosition.x;
                break;
            case 7:
                waitTime = 0.5f;
                dialogBubble.FadeOut(0.2f);
                exhaleFX.gameObject.SetActive(false);
                cloudGuy.BoolPlayFalse("Talk");
                menuBtn.ScrollIn();

                gameStarter.StartScroll(true);
                // From here HasTutorial returns false; after the 0.5 s wait the next call reaches
                // the default branch.
                runningFirstLoad = false;

                PlayerMetaData.FirstTimeDone();
                break;
            // ------- Player death -------
            case 100:
                dialogBubble.FadeOut(0.2f);
                tutorialFinger.gameObject.SetActive(false);
                waitTime = 1f;
                inLvlClaude.StopExhale();
                inLvlClaude.MoveInhale(waitTime);
                SoundManager.StopExhale();
                break;
            case 101:
                dialogBubble.ShowText("Oh no, you sunk!\nMove out of the way of the rocks!");
                cloudGuy.BoolPlayTrue("Talk");
                break;
            case 102:
                GlobalSettings.bgMoving = true;
                dialogBubble.FadeOut(0.2f);
                // With currPhase at -1 and a 0.1 s wait, the next call runs phase 0 again,
                // resetting the boat and its health for another attempt.
                currPhase = -1;
                waitTime = 0.1f;
                break;
            default:
                // Returning skips the wait setup, so no timer is set and canTap stays false from
                // phase 7, which ends the sequence.
                dialogBubble.gameObject.SetActive(false);
                currPhase = -1;
                segment = -1;
                return;
        }

        // Wait or proceed
        if (waitTime <= 0f)
        {
            canTap = true;
            dialogBubble.SetTapFMIO(true);
        }
        else
        {
            dialogBubble.SetTapFMIO(false);
            updateDelegate = UpdateTimer;
            timer = waitTime;
            canTap = false;
        }
    }

    protected void UpdateCountdown()
    {
        if(countdownText == null)
        {
            // Without a text to write to, the check unregisters itself at once.
            checkUpdates = null;
            return;
        }

        // The text shows the rounded phase timer, not checkTimer. In segment 0 both start at 3, so the
        // display counts down "3, 2, 1". The text is cleared once checkTimer reaches zero.
        countdownText.text = Mathf.RoundToInt(timer).ToString();
        if (checkTimer <= 0)
        {
            countdownText.text = string.Empty;
            checkUpdates = null;
        }
    }

    protected void SpawnTutLevel()
    {
        GameObject newBoardGO = Instantiate(prefab);
        // The new board starts at y = 19.2 and is handed to MoveToOrigin with a 3 second duration.
        newBoardGO.transform.position = Vector3.up * 19.2f;
        currBoard = newBoardGO.GetComponent<BoardSplineMover>();
        currBoard.MoveToOrigin(3f, 0f);

        // CheckDies clears this flag on a sinking, and the death branch sets it again before the
        // retry.
        GlobalSettings.bgMoving = true;

        finishCoin.Reset();
        finishCoin.Reposition(1f);
        finishCoin.move = false;
    }

    protected void CheckDies()
    {
        // Once checkTimer runs out, the finger hint is hidden and the check stops; a boat still
        // afloat at that point has passed.
        if(checkTimer <= 0 && tutorialFinger.activeSelf)
        {
            tutorialFinger.SetActive(false);
        }

        if(checkTimer <= 0)
        {
            checkUpdates = null;
            return;
        }

        // While the boat has health left the check just waits for the next frame.
        if(playerBoat.health > 0)
        {
            return;
        }

        // Unregistering first stops the check firing again while the death branch runs; phase 99
        // makes NextPhase go to 100.
        checkUpdates = null;
        GlobalSettings.bgMoving = false;
        currPhase = 99;
        NextPhase();

    }
}

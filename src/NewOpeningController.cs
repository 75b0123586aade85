/*
 * Runs the opening intro, tutorial and breath-calibration flow as a tap-driven state machine. Each
 * frame, Update calls whichever dialog routine updateDelegate holds, and that routine acts only
 * when subState differs from currState, so taps and button callbacks move the dialogue on by
 * incrementing subState. Animator "Next" triggers advance the visual timeline, gated by
 * canTapNext, which CanTapNext re-arms. EnterPart and the end callbacks reset subState to 0 and
 * currState to -1 so the new routine's case 0 fires on the next frame. The chain runs from the
 * intro through tutorial and calibration to confirmation dialogue and a BPM feedback step, then
 * loads the first level.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewOpeningController : MonoBehaviour {

    public bool debugMode;
    public NewCalibrateController ncc;
    public NewTutorialController ntc;
    public NewTutorialSequencer nts;
    public DialogBubbleController dialogBubble;
    public DialogBubbleController dialogBubble2;
    public DialogBubbleController dialogBubbleCalibrate;
    public PlayerTouchController ptc;
    public FadeMeInOut BIBG;
    public GameObject doneCalibratePrompts;
    public AnimatorTriggerer cloudGuy;
    public float overbreathBPMThreshold = 6.0f;
    /// <summary>
    /// Static, so it keeps its value across scene loads: true only until the first tap, and Start
    /// uses it to choose between playing the intro from the top and jumping straight to part 2.
    /// </summary>
    public static bool freshFromLoad = true;
    /// <summary>
    /// Start forces this false on a fresh launch. EnterPart(2) uses it to pick the analytics screen
    /// name, and UpdateDoneTutorial loads LevelSelect instead of continuing the animation when it
    /// is true.
    /// </summary>
    public bool calibrateMode = true;

    /// <summary>
    /// Per-frame dialog routine; null leaves the controller idle while animation or another
    /// controller drives the scene.
    /// </summary>
    protected GlobalSettings.DelegateVoid updateDelegate;
    /// <summary>
    /// Feedback choice read by UpdatePart5Dialog case 1: 0 slower, 1 faster, 2 unchanged.
    /// </summary>
    protected int subStateFlag = 1;
    protected int subState;
    /// <summary>
    /// Last subState a routine handled; setting it to -1 guarantees the next pass runs case 0,
    /// since subState 0 differs from it.
    /// </summary>
    protected int currState;
    protected int currPart = 1;
    /// <summary>
    /// Cleared once UpdatePart4Dialog starts calibration; OnRecalibrate uses it to choose where to
    /// restart.
    /// </summary>
    protected bool inTutorial = true;
    protected bool canTapNext;
    protected bool canTapState;
    protected Animator animator;
    protected bool canSkip;
    protected bool firstTap;

    /// <summary>
    /// The three feedback buttons each move UpdatePart5Dialog past case 0 and record the choice.
    /// Hiding the prompts keeps a second press from advancing subState again.
    /// </summary>
    public void OnGoSlower() {
        subState++;
        doneCalibratePrompts.SetActive(false);
        subStateFlag = 0;
    }

    public void OnGoFaster() {
        subState++;
        doneCalibratePrompts.SetActive(false);
        subStateFlag = 1;
    }

    public void OnItsGreat() {
        subState++;
        doneCalibratePrompts.SetActive(false);
        subStateFlag = 2;
    }

    /// <summary>
    /// From part 1, skips to the tutorial sequence in part 2. From parts 2 or 3, skips to the
    /// pre-calibration dialogue in part 4. Later parts ignore it.
    /// </summary>
    public void OnSkip() {
        if(!canSkip) {
            return;
        }
        // Clears any pending Next so it cannot advance the animator past the idle state played
        // below.
        animator.ResetTrigger("Next");
        switch(currPart) {
            case 1:
            EnterPart(2);
            animator.Play("part2Idle");
            break;
            case 2:
            case 3:
            dialogBubble.FadeOut(0.2f);
            if(cloudGuy != null) {
                cloudGuy.BoolPlayFalse("Talk", true);
            }
            EnterPart(4);
            animator.Play("part4Idle");
            break;
        }
    }

    /// <summary>
    /// Once calibration has been reached, replays the part 4 dialogue and advances the animator.
    /// Otherwise it restarts the part 2 tutorial sequence.
    /// </summary>
    public void OnRecalibrate() {
        updateDelegate = null;
        doneCalibratePrompts.SetActive(false);
        if(!inTutorial) {
            EnterPart(4);
            if(animator != null) {
                canTapNext = false;
                animator.SetTrigger("Next");
            }
        }else {
            canTapState = true;
            EnterPart(2);
        }
    }

    public void OnConfirm() {
        doneCalibratePrompts.SetActive(false);
        subState++;
    }

    /// <summary>
    /// Animator triggers stay set until consumed, so setting Next a second time adds no extra
    /// advance if the first is still pending. The reset makes UpdateDoneCalibrate run its case 0 on
    /// the next frame.
    /// </summary>
    public void OnCalibrateEnd() {
        if(animator != null) {
            canTapNext = false;
            animator.SetTrigger("Next");
        }
        subState = 0;
        currState = -1;
        canTapState = true;
        updateDelegate = UpdateDoneCalibrate;
        if(animator != null) {
            canTapNext = false;
            animator.SetTrigger("Next");
        }
    }

    public void OnTutorialPreEnd() {
        ntc.StartGame();
    }

    /// <summary>
    /// Tap advancement stays off until UpdateDoneTutorial case 0 re-enables it, so no tap can skip
    /// its first line.
    /// </summary>
    public void OnTutorialEnd() {

        subState = 0;
        currState = -1;
        canTapState = false;
        updateDelegate = UpdateDoneTutorial;
        canTapNext = false;
    }

    /// <summary>
    /// Every handled part resets subState and currState so its routine starts at case 0. Part 2
    /// sets no routine and hands control to the tutorial sequencer. Any other value only updates
    /// currPart. For example, EnterPart(4) makes the next Update run UpdatePart4Dialog case 0.
    /// </summary>
    public void EnterPart(int val) {
        switch(val) {
            case 2:
                subState = 0;
                currState = -1;
                canTapState = true;
                canSkip = false;
                UIController.SetButtonInteractable("Skip", false);
                nts.StartSequence();
                if(calibrateMode) {
                    SendAnalyticsViewOnStart.SendScreen("Calibration Begins");
                }else {
                    SendAnalyticsViewOnStart.SendScreen("Tutorial Begins");
                }
                break;
            case 3:

                subState = 0;
                currState = -1;
                canTapState = true;
                updateDelegate = UpdatePart3Dialog;
                break;
            case 4:

                subState = 0;
                currState = -1;
                canTapState = true;
                updateDelegate = UpdatePart4Dialog;
                canSkip = false;
                UIController.SetButtonInteractable("Skip", false);
                break;
            case 5:
                subState = 0;
                currState = -1;
                canTapState = true;
                updateDelegate = UpdatePart5Dialog;
                canSkip = false;
                UIController.SetButtonInteractable("Skip", false);
                break;
        }
        currPart = val;
    }

    /// <summary>
    /// Re-arms the Next trigger for the following tap; it logs only when the flag was actually off.
    /// </summary>
    public void CanTapNext() {
        if (!canTapNext) {
            Debug.Log("CanTapNext");
        }
        canTapNext = true;
    }

    /// <summary>
    /// One tap can both fire the animator's Next and advance the current dialog routine.
    /// </summary>
    public void OnTap() {
        // if first time playing, just play thru the built-in intro instead of redirecting player
        if(freshFromLoad) {
            freshFromLoad = false;
            // Returning players skip the intro entirely. Their calibrated inhale time is restored
            // from PlayerPrefs, defaulting to 2.5 when none is stored, and LevelSelect loads.
            if(!debugMode && !PlayerMetaData.IsFirstTime() && PlayerMetaData.HasVersionStr()) {
                // automatically set calibration based on player prefs trackers
                float prevCalibratedInhale = PlayerPrefs.GetFloat("calibratedInhaleTime", 2.5f);
                BreathingCalculator.SetCalibratedTime(prevCalibratedInhale);
                animator.StopPlayback();
                SceneLoader.LoadScene("LevelSelect");
                return;
            }
            UIController.SetButtonInteractable("Tap", false);
        }
        
        // Clearing the flag before triggering means repeated taps queue no further advances until
        // CanTapNext is called.
        if (canTapNext && animator != null) {
            canTapNext = false;
            animator.SetTrigger("Next");
        }
        if(canTapState) {
            subState++;
        }
    }

    /// <summary>
    /// Caches the Animator; Awake runs before Start and before any tap arrives.
    /// </summary>
    void Awake() {
        animator = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start() {
        // When re-entered from another scene, it goes straight to part 2 with calibration mode
        // kept. A fresh launch plays the intro with Skip disabled and lets the first tap fire
        // Next.
        if(ptc != null) {
            ptc.AddPressDelegate(OnTap);
        }
        UIController.SetButtonInteractable("Tap", true);
        UIController.SetButtonInteractable("Skip", true);
        canSkip = true;
        if(!freshFromLoad) {
		    EnterPart(2);
            animator.Play("part2Idle");
            canTapNext = false;
        }else {
            calibrateMode = false;
            canSkip = false;
            UIController.SetButtonInteractable("Skip", false);
            canTapNext = true;
        }
    }

    // Update is called once per frame
    void Update() {
        if (updateDelegate != null) {
            updateDelegate();
        }
    }

    /// <summary>
    /// Shows two dialogue lines, one per tap, then on the third tap clears the routine and hands
    /// control back to the animator.
    /// </summary>
    protected void UpdatePart3Dialog() {
        if(currState == subState) {
            return;
        }
        currState = subState;
        switch(subState) {
            case 0:
            dialogBubble.ShowText("This is Aegir");
            dialogBubble.SetTapFMIO(true);
            if(cloudGuy != null) {
                 cloudGuy.BoolPlayTrue("Talk", true);
            }
            break;
            case 1:
            dialogBubble.ShowText("He's <b>taking a nap</b>");
            break;
            case 2:
            dialogBubble.FadeOut(0.2f);
            if(cloudGuy != null) {
                cloudGuy.BoolPlayFalse("Talk", true);
            }
            updateDelegate = null;
            canTapState = false;
            if(animator != null) {
                canTapNext = false;
                animator.SetTrigger("Next");
            }
            break;
        }
    }

    /// <summary>
    /// The second tap starts the calibration game, marks the tutorial finished and stops tap
    /// advancement, leaving ncc in control.
    /// </summary>
    protected void UpdatePart4Dialog() {
        if(currState == subState) {
            return;
        }
        currState = subState;
        switch(subState) {
            case 0:
            dialogBubble.ShowText("Let's wake him up");
            if(cloudGuy != null) {
                cloudGuy.BoolPlayTrue("Talk", true);
            }
            BIBG.FadeIn(0.5f);
            dialogBubble.SetTapFMIO(true);
            break;
            case 1:
            dialogBubble.FadeOut(0.2f);
            if(cloudGuy != null) {
                cloudGuy.BoolPlayFalse("Talk", true);
            }
            ncc.StartGame();
            inTutorial = false;
            updateDelegate = null;
            canTapState = false;
            SendAnalyticsViewOnStart.SendScreen("Calibration Begins");
            break;
        }
    }

    /// <summary>
    /// A one-frame relay: case 0 fades the second bubble and immediately resets the counters so
    /// UpdateConfirmCalibrate starts at its case 0 on the next frame.
    /// </summary>
    protected void UpdateDoneCalibrate() {
        if(currState == subState) {
            return;
        }
        currState = subState;
        switch(subState) {
            case 0:
            dialogBubble2.FadeOut(0.2f);
            subStateFlag = 0;
            subState = 0;
            currState = -1;
            canTapState = true;
            updateDelegate = UpdateConfirmCalibrate;
            break;
        }
    }

    /// <summary>
    /// Case 0 shows praise. The next tap either loads LevelSelect, when in calibrate mode, or
    /// advances the animator to continue the intro.
    /// </summary>
    protected void UpdateDoneTutorial() {
        if (currState == subState) {
            return;
        }
        currState = subState;
        switch (subState) {
            case 0:
                dialogBubble2.FadeOut(0.2f);
                dialogBubble.ShowText("Haha! You're doing great!");
                cloudGuy.BoolPlayTrue("Talk", true);
                canTapState = true;
                dialogBubble.SetTapFMIO(true);
                break;
            case 1:
                updateDelegate = null;
                dialogBubble.FadeOut(0.2f);
                if(cloudGuy != null) {
                    cloudGuy.BoolPlayFalse("Talk", true);
                }
                if(calibrateMode) {
                    animator.StopPlayback();
                    SceneLoader.LoadScene("LevelSelect");
                }else if(animator != null) {
                    animator.SetTrigger("Next");
                }
                canTapNext = false;
                canTapState = false;
                break;
        }
    }

    /// <summary>
    /// Alternates speakers across taps, with subState 0 to 4 each showing one line. Case 5 fades
    /// out, advances the animator and disables the Tap button, so only the animation moves on from
    /// here.
    /// </summary>
    protected void UpdateConfirmCalibrate() {
        if (currState == subState) {
            return;
        }
        currState = subState;
        switch (subState) {
            case 0:
            // send the calibrated breath inhale time
            SendAnalyticsViewOnStart.SendEvent(
                "In-Game", 
                "Calibrated_Breath_Inhale", 
                (long)BreathingCalculator.GetCalibratedInhale());
            dialogBubble.FadeOut(0.2f);
            if(cloudGuy != null) {
                cloudGuy.BoolPlayFalse("Talk", true);
            }
            dialogBubble2.ShowText("Woah where am I?");
            dialogBubble2.SetTapFMIO(true);
            break;
            case 1:
            dialogBubble2.FadeOut(0.2f);
            dialogBubble.ShowText("Good morning!");
            dialogBubble.SetTapFMIO(true);
            if(cloudGuy != null) {
                cloudGuy.BoolPlayTrue("Talk", true);
            }
            break;
            case 2:
            dialogBubble.FadeOut(0.2f);
            if(cloudGuy != null) {
                cloudGuy.BoolPlayFalse("Talk", true);
            }
            dialogBubble2.ShowText("What's going on?");
            dialogBubble2.SetTapFMIO(true);
            break;
            case 3:
            dialogBubble2.FadeOut(0.2f);
            dialogBubble.ShowText("You're marooned on an island");
            if(cloudGuy != null) {
                cloudGuy.BoolPlayTrue("Talk", true);
            }
            dialogBubble.SetTapFMIO(true);
            break;
            case 4:
            dialogBubble.ShowText("Let's get you out of here.");
            dialogBubble.SetTapFMIO(true);
            break;
            case 5:
            dialogBubble.FadeOut(0.2f);
            animator.SetTrigger("Next");
            canTapNext = false;
            canTapState = false;
            UIController.SetButtonInteractable("Tap", false);
            break;
        }
    }

    /// <summary>
    /// Case 0 waits for one of the feedback buttons rather than a tap. Case 1 applies the choice
    /// and re-enables taps, and the next tap loads the first level.
    /// </summary>
    protected void UpdatePart5Dialog() {
        if (currState == subState) {
            return;
        }
        currState = subState;
        switch (subState) {
            case 0:
                // N1 formats to one decimal place, so 5.96 shows as "6.0".
                dialogBubbleCalibrate.ShowText(string.Format("You're breathing at <b>{0:N1}</b> breaths per minute. How does it feel?", BreathingCalculator.GetBPM()));
                cloudGuy.BoolPlayTrue("Talk", true);
                doneCalibratePrompts.SetActive(true);
                canTapState = false;
                UIController.SetButtonInteractable("Tap", false);
                break;
            case 1:
                switch (subStateFlag) {
                    case 0:
                    dialogBubbleCalibrate.ShowText("We'll slow it down!\nYou can change this in the menu later.");
                    // BPM changes by exactly one breath per minute, so for example 6.0 becomes 5.0
                    // here and 7.0 in the faster case.
                    BreathingCalculator.SetBPM(BreathingCalculator.GetBPM() - 1.0f);
                        break;
                    case 1:
                    dialogBubbleCalibrate.ShowText("We'll speed it up!\nYou can change this in the menu later.");
                    BreathingCalculator.SetBPM(BreathingCalculator.GetBPM() + 1.0f);
                    break;
                    // Reached for subStateFlag 2 from OnItsGreat, leaving BPM unchanged.
                    default:
                        dialogBubbleCalibrate.ShowText("Great!\nYou can change this in the menu later.");
                        break;
                }
                
                canTapState = true;
                dialogBubbleCalibrate.SetTapFMIO(true);
                break;
            case 2:
                // Counters and routine are cleared before the scene load so no further pass runs
                // on this controller.
                subStateFlag = 0;
                subState = 0;
                currState = -1;
                canTapState = false;
                updateDelegate = null;
                SceneLoader.LoadScene("Level_1_ex");
                break;
        }
    }

}

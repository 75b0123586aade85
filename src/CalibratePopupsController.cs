/*
 * Shows popup groups chosen by game state and calibration round, fading in each group's entries
 * one after another. Update watches the CalibrateController, and when its state or round moves
 * ahead, it fades out the current group and starts the first matching Popups entry. SetCurrParams
 * lets the controller set the tracked state and round directly.
 */
using UnityEngine;

public class CalibratePopupsController : MonoBehaviour
{
    [System.Serializable]
    public class Popups
    {
        public BreathController.GameStates state;
        public int calibrateNum;
        public FadeMeInOut[] popup;
    }

    public CalibrateController cc;
    public Popups[] popups;

    protected Popups currPopups;
    protected BreathController.GameStates currState;
    protected float timer;
    protected int currIdxNum;
    /// <summary>
    /// Starts at -1, so round 0 already counts as a change.
    /// </summary>
    protected int currCaliNum = -1;


    public void SetCurrParams(BreathController.GameStates state, int timesCalibrated)
    {
        currState = state;
        currCaliNum = timesCalibrated;
    }

    // Use this for initialization
    void Start()
    {
        currCaliNum = -1;
        currState = cc.State();
    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (cc == null) return;

        DoSequentialFadeIn();

	    // Proceeds only when the state, compared by enum order, or the round number has moved past
	    // what was last seen.
	    if (cc.State() <= currState && cc.GetTimesCalibrated() <= currCaliNum) return;
        currCaliNum = cc.GetTimesCalibrated();
	    currState = cc.State();

        if (currPopups != null && currPopups.popup != null)
        {
            foreach (FadeMeInOut popup in currPopups.popup)
            {
                popup.FadeOut(0.5f);
            }
        }

	    currPopups = null;
	    foreach (Popups popup in popups)
	    {
	        // Only the first entry matching both the round and the state is used.
	        if (popup.calibrateNum == currCaliNum && popup.state == currState)
	        {
	            currPopups = popup;
	            break;
	        }
	    }

        if (currPopups != null && currPopups.popup.Length > 0)
        {
            currIdxNum = 0;
            // The first popup appears 0.1 seconds after the group is chosen. DoSequentialFadeIn
            // then adds 0.5 seconds between each later one.
            timer = 0.1f;
        }
	}

    protected void DoSequentialFadeIn()
    {
        if (currPopups == null ||
            currPopups.popup == null ||
            currIdxNum >= currPopups.popup.Length)
            return;
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            currPopups.popup[currIdxNum].FadeIn(0.5f);
            timer += 0.5f;
            currIdxNum++;
        }
    }
}

/*
 * Drives a four-digit minutes:seconds display from unscaled time, so it keeps counting while
 * Time.timeScale is 0 or changed. SetStartTimer starts, stops or resets it, and the digits are
 * redrawn only once a whole second has passed.
 */
using UnityEngine;

public class TimerController : MonoBehaviour {
    public VariableFrameAnim oneSec;
    public VariableFrameAnim tenSec;
    public VariableFrameAnim oneMin;
    public VariableFrameAnim tenMin;

    public bool startTimer = false;
    protected float currTimer = 0f;
    protected float prevTimer = 0f;

    public void SetStartTimer(bool val, bool reset = false)
    {
        startTimer = val;
        if(reset)
        {
            currTimer = prevTimer = 0f;
        }
    }

    void Start()
    {
        
    }
	
	void Update () {
        if(!startTimer)
        {
            return;
        }
        currTimer += Time.unscaledDeltaTime;
        // nothing to animate
        if(currTimer - prevTimer < 1)
        {
            return;
        }
        // Flooring prevTimer lines the next redraw up with the next whole second. At 754.3 s the
        // second digits are 3 and 4 and the minute digits are 1 and 2.
        prevTimer = Mathf.Floor(currTimer);
        oneSec.GoToFrame(Mathf.FloorToInt(currTimer % 60 % 10));
        tenSec.GoToFrame(Mathf.FloorToInt(currTimer % 60 * 0.1f));

        float minutes = Mathf.Floor(currTimer / 60);

        oneMin.GoToFrame(Mathf.FloorToInt(minutes % 10));
        if(tenMin != null)
        {
            // Tens of minutes stop at 9, so the display holds there once the timer passes 99
            // minutes.
            tenMin.GoToFrame(Mathf.Min(Mathf.FloorToInt(minutes * 0.1f), 9));
        }
	}
}

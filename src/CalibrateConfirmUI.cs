/*
 * Shows the calibration result as breaths per minute on four digit animations and picks one of two
 * button layouts. DisplayMe converts the calibrated time to a rate, sets each digit frame, and
 * fades everything in. When the rate is at or below overBreathBPMThreshold and a prompt exists, it
 * shows the prompt, btnOK2 and a raised panel; otherwise it shows btnOK at its captured position.
 * OnRespond fades all of it out and disables the buttons.
 */
using Strings = LocalisationSystem.LocalisedStrings;

using UnityEngine;
using UnityEngine.UI;

public class CalibrateConfirmUI : MonoBehaviour 
{
    public float overBreathBPMThreshold = 7;

    protected float btnPosY;

    public FadeMeInOut backImg;
    public FadeMeInOut dot;

    public VariableFrameAnim oneTenth;
    public VariableFrameAnim oneSec;
    public VariableFrameAnim tenSec;
    public VariableFrameAnim hundredSec;

    public Button btnOK;
    public Button btnRecalibrate;
    public Button btnOK2;

    public FadeMeInOut overBreathPrompt;

    protected float btnPosYPrompt = -2.63f;
    protected float promptPosYStart = 0.587f;
    protected float promptPosYAdd = 1.22f;

    // Use this for initialization
    void Awake () {
        // Awake records the layout positions before DisplayMe moves anything, and the value read
        // from the transform here replaces the initializer of promptPosYStart.
        btnPosY = btnOK.transform.localPosition.y;
        promptPosYStart = transform.position.y;
    }
	
	void Start () {
        
	}

    // Update is called once per frame
    void Update () {
		
	}

    public void DisplayMe(float calibratedTime)
    {
        if(gameObject.activeSelf == false) gameObject.SetActive(true);
        backImg.FadeIn(0.5f);
        dot.FadeIn(0.5f);

        // A calibrated time of 3 s gives 60 / 9.9999 ≈ 6.0 bpm.
        float bpm = 60.0f / (calibratedTime * 3.3333f);

        // For about 6.0 bpm the frames come out as tenths 0, ones 6, tens 0 and hundreds 0.
        oneTenth.GoToFrame(Mathf.FloorToInt(bpm * 10 % 10));
        oneSec.GoToFrame(Mathf.FloorToInt(bpm % 60.0f % 10));
        tenSec.GoToFrame(Mathf.FloorToInt((bpm % 60.0f) * 0.1f));
        hundredSec.GoToFrame(Mathf.FloorToInt((bpm % 60.0f) * 0.01f));

        oneTenth.GetComponent<FadeMeInOut>().FadeIn(0.5f);
        oneSec.GetComponent<FadeMeInOut>().FadeIn(0.5f);
        tenSec.GetComponent<FadeMeInOut>().FadeIn(0.5f);
        hundredSec.GetComponent<FadeMeInOut>().FadeIn(0.5f);

        btnRecalibrate.interactable = true;
        btnRecalibrate.GetComponent<FadeMeInOut>().FadeIn(0.5f);

        // 6.0 bpm is at or below the default threshold of 7, so it takes this branch; btnOK is
        // neither enabled nor shown here, and btnOK2 takes its place.
        if (overBreathPrompt != null && bpm <= overBreathBPMThreshold)
        {
            if(btnOK2 != null) { btnOK2.interactable = true; btnOK2.GetComponent<FadeMeInOut>().FadeIn(0.5f); }

            overBreathPrompt.FadeIn(0.5f);
            Vector3 pos = btnOK.transform.localPosition;

            pos = btnRecalibrate.transform.localPosition;
            pos.y = btnPosYPrompt;
            btnRecalibrate.transform.localPosition = pos;

            pos = transform.position;
            pos.y = promptPosYStart + promptPosYAdd;
            transform.position = pos;
        }
        else
        {
            btnOK.interactable = true;
            btnOK.GetComponent<FadeMeInOut>().FadeIn(0.5f);

            Vector3 pos = btnOK.transform.localPosition;
            pos.y = btnPosY;
            btnOK.transform.localPosition = pos;

            pos = btnRecalibrate.transform.localPosition;
            pos.y = btnPosY;
            btnRecalibrate.transform.localPosition = pos;

            pos = transform.position;
            pos.y = promptPosYStart;
            transform.position = pos;
        }
    }

    /// <summary>
    /// Buttons are disabled at the moment the fade begins, so a second click during the fade does
    /// nothing.
    /// </summary>
    public void OnRespond()
    {
        backImg.FadeOut(0.5f);
        dot.FadeOut(0.5f);
        btnOK.interactable = false;
        btnOK.GetComponent<FadeMeInOut>().FadeOut(0.5f);
        btnRecalibrate.interactable = false;
        btnRecalibrate.GetComponent<FadeMeInOut>().FadeOut(0.5f);
        if (btnOK2 != null) { btnOK2.interactable = false; btnOK2.GetComponent<FadeMeInOut>().FadeOut(0.5f); }

        oneTenth.GetComponent<FadeMeInOut>().FadeOut(0.5f);
        oneSec.GetComponent<FadeMeInOut>().FadeOut(0.5f);
        tenSec.GetComponent<FadeMeInOut>().FadeOut(0.5f);
        hundredSec.GetComponent<FadeMeInOut>().FadeOut(0.5f);

        if (overBreathPrompt != null)
        {
            overBreathPrompt.FadeOut(0.5f);
        }
    }
}

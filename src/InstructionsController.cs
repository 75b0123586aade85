/*
 * Steps through the four-page extended tutorial. Each page sets an Animator trigger from "page1"
 * to "page4" and the matching lung, windpipe and breath animations. Requesting page 4 starts
 * calibration on the CalibrateController and turns this object off. The lungs, ribs and UI are
 * shown lazily on the first page request. Each page change stops any running inhale or exhale and
 * restarts the timer that Update uses to end them.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstructionsController : MonoBehaviour
{
    public VariableFrameAnim lungs;
    public GameObject ribs;
    public Animator inhaleBreath;
    public Animator exhaleBreath;
    public Animator windPipe;
    public Animator windpipeEx;
    public GameObject UI;
    public CalibrateController cc;

    /// <summary>
    /// Every FadeMeInOut under this object, inactive ones included. They are collected in Awake and
    /// reset on each page change.
    /// </summary>
    protected List<FadeMeInOut> faders;
    protected Animator anim;
    protected int currPage;
    protected float timer;
    protected bool inhalePlaying;
    protected bool exhalePlaying;
    protected bool hasStarted;


    public void NextPage()
    {
        GoToPage(currPage + 1);
    }

    public void PrevPage()
    {
        GoToPage(currPage - 1);
    }

    public void ShowInstructions()
    {
        UIController.SetButtonInteractable("PressHold", false, false);
        UIController.SetButtonInteractable("Skip", false, false);
        GoToPage(0);
        SendAnalyticsViewOnStart.SendScreen("Extended Tutorial Begins");
    }

    public void HideInstructions()
    {
        if (anim != null) anim.SetTrigger("Idle");
    }
    
    public void GoToPage(int page)
    {
        // The first page request fades in the lungs and ribs and turns on the UI.
        if(!hasStarted) InitStuff();

        // Page numbers outside 0 to 4 are ignored. Page 4 is a request to leave: it starts
        // calibration and deactivates the tutorial instead of showing a fourth animation page.
        if (page > 4 || page < 0) return;
        if (page == 4)
        {
            cc.StartCalibrate();
            DeInit();
            return;
        }

        currPage = page;
        CheckAnims(page);
        // Page index 0 to 3 maps to Animator triggers "page1" to "page4".
        if(anim != null) anim.SetTrigger("page" + (page+1));
    }

    protected void InitStuff()
    {
        lungs.GetComponent<FadeMeInOut>().FadeIn(0.5f);
        FadeMeInOut[] lungElements = lungs.GetComponentsInChildren<FadeMeInOut>();
        foreach (FadeMeInOut element in lungElements)
        {
            element.Reset();
            element.FadeIn(0.5f);
        }
        ribs.GetComponent<FadeMeInOut>().FadeIn(0.5f);
        UI.SetActive(true);
        hasStarted = true;
    }

    public void DeInit()
    {
        gameObject.SetActive(false);
        if (UI != null) UI.SetActive(false);
        // Ends any inhale or exhale animation still running before the tutorial closes.
        if (inhalePlaying)
        {
            inhaleBreath.SetBool("Play", false);
            windPipe.SetTrigger("End");
        }
        if (exhalePlaying)
        {
            exhaleBreath.SetTrigger("End");
            windpipeEx.SetTrigger("End");
            exhalePlaying = false;
        }

        ribs.GetComponent<FadeMeInOut>().FadeOut(0.5f);
    }

    protected void CheckAnims(int page)
    {
        // Stops the previous page's animations first, so only the new page's set runs.
        if (inhalePlaying)
        {
            windPipe.SetTrigger("End");
            inhaleBreath.SetBool("Play", false);
            inhalePlaying = false;
        }
        if (exhalePlaying)
        {
            exhaleBreath.SetTrigger("End");
            windpipeEx.SetTrigger("End");
            exhalePlaying = false;
        }

        float speed = lungs.GetFrames() / timer;
        if (lungs != null)
        {
            switch (page)
            {
                case 0:
                    lungs.Stop();
                    lungs.GoToFrame(0);
                    break;
                case 1:
                    if (!inhalePlaying)
                    {
                        // Page 1 plays all lung frames over 3 seconds. For example, 30 frames
                        // gives speed 10, which matches the 3-second cutoff in Update.
                        speed = lungs.GetFrames() / 3f;
                        lungs.Play(true, false, speed);
                        inhalePlaying = true;
                        windPipe.SetTrigger("Start");
                        inhaleBreath.SetBool("Play", true);
                    }
                    break;
                case 2:
                    lungs.Stop();
                    // Page 2 holds the lungs on their last frame, as full.
                    lungs.GoToFrame(lungs.GetFrames()-1);
                    break;
                case 3:
                    if (!exhalePlaying)
                    {
                        // Page 3 plays the lungs over 4 seconds with the exhale and windpipe
                        // triggers.
                        speed = lungs.GetFrames() / 4f;
                        lungs.Play(true, true, speed);
                        exhalePlaying = true;
                        exhaleBreath.SetTrigger("Start");
                        windpipeEx.SetTrigger("Start");
                    }
                    break;
            }
        }

        // Restarts the page timer that Update uses.
        timer = 0f;
        foreach (FadeMeInOut fader in faders)
        {
            fader.Reset();
        }
    }


	// Use this for initialization
	void Awake ()
	{
	    faders = new List<FadeMeInOut>(GetComponentsInChildren<FadeMeInOut>(true));
	    anim = GetComponent<Animator>();
	}
	
	void Start () {
	}

    void Update()
    {
        // The timer stops advancing once it reaches 5 seconds.
        if(timer < 5f)
        {
            timer += Time.deltaTime;
            switch (currPage)
            {
                case 1:
                    // The inhale triggers end 3 seconds into page 1.
                    if (timer >= 3f && inhalePlaying)
                    {
                        inhalePlaying = false;
                        windPipe.SetTrigger("End");
                        inhaleBreath.SetBool("Play", false);
                    }
                    break;
                case 3:
                    // The exhale triggers end 3 seconds into page 3, while the lungs animation was
                    // given 4 seconds.
                    if (timer >= 3f && exhalePlaying)
                    {
                        exhalePlaying = false;
                        exhaleBreath.SetTrigger("End");
                        windpipeEx.SetTrigger("End");
                    }
                    break;
                case 4:
                    if (timer >= 3f)
                    {
                        gameObject.SetActive(false);
                        cc.StartCalibrate();
                    }
                    break;
            }
        }
    }

    protected void FadeOutEverything()
    {
        foreach (FadeMeInOut fader in faders)
        {
            fader.FadeOut(0.5f);
        }
    }
}

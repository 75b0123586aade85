/*
 * Shows and hides a prompt panel by fading every FadeMeInOut on it and its children, and by
 * toggling its buttons' interactable state. Hiding installs an update delegate that deactivates
 * the object after one second, and while that delegate is not installed the exit trigger hides the
 * prompt.
 */
using UnityEngine;

public class PromptController : MonoBehaviour
{
    /// <summary>
    /// Holds either nothing or UpdateDisableMe; Update uses it to run the delayed deactivation.
    /// </summary>
    protected GlobalSettings.DelegateVoid updateDelegate;

    protected bool show = false;
    protected float disableTimer = 1f;

    public bool IsShowing() { return show; }

    public void ToggleShowPrompt()
    {
        if (show)
            HidePrompt();
        else
            ShowPrompt();
    }

    public void ShowPrompt()
    {
        if (show)
            return;

        show = true;
        this.gameObject.SetActive(true);

        FadeMeInOut[] fmios = this.GetComponents<FadeMeInOut>();

        foreach (FadeMeInOut fmio in fmios)
        {
            fmio.FadeIn(0.5f);
        }

        fmios = this.GetComponentsInChildren<FadeMeInOut>();

        foreach (FadeMeInOut fmio in fmios)
        {
            fmio.FadeIn(0.5f);
        }

        UnityEngine.UI.Button[] btns = this.GetComponentsInChildren<UnityEngine.UI.Button>();

        foreach(UnityEngine.UI.Button btn in btns)
        {
            btn.interactable = true;
        }

        // Clearing the delegate cancels a pending deactivation from a hide issued less than a
        // second earlier.
        updateDelegate = null;
    }

    public void HidePrompt()
    {
        if (!show)
            return;

        show = false;

        FadeMeInOut[] fmios = this.GetComponents<FadeMeInOut>();

        foreach (FadeMeInOut fmio in fmios)
        {
            fmio.FadeOut(0.5f);
        }

        fmios = this.GetComponentsInChildren<FadeMeInOut>();

        foreach (FadeMeInOut fmio in fmios)
        {
            fmio.FadeOut(0.5f);
        }

        UnityEngine.UI.Button[] btns = this.GetComponentsInChildren<UnityEngine.UI.Button>();

        foreach (UnityEngine.UI.Button btn in btns)
        {
            btn.interactable = false;
        }

        updateDelegate = UpdateDisableMe;
        disableTimer = 1f;      
    }

    

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        //check exit key
        if (updateDelegate != new GlobalSettings.DelegateVoid(UpdateDisableMe))
        {
            if (ExitPrompt.CheckExitTrigger())
            {
                HidePrompt();
            }
        }

        if (updateDelegate != null)
            updateDelegate();
    }

    /// <summary>
    /// Deactivates the object once the one-second fade-out window set by HidePrompt has passed.
    /// </summary>
    protected void UpdateDisableMe()
    {
        disableTimer -= Time.deltaTime;

        if (disableTimer > 0f)
            return;

        updateDelegate = null;
        this.gameObject.SetActive(false);
    }
}

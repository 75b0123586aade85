/*
 * Plays the scripted intro before the interactive tutorial. Each NextPhase call advances currPhase
 * and shows one step of dialog, indicator and cloud animation. Phases 5 to 8, the demo breath,
 * advance by themselves through UpdateTimer with tapping off. The other phases wait for a screen
 * press routed to OnClick. After phase 10, the next advance turns tapping off and calls
 * noc.OnTutorialPreEnd.
 */
using UnityEngine;

public class NewTutorialSequencer : MonoBehaviour 
{
	public NewOpeningController noc;

	public PlayerController breathIndicator;
	public FadeMeInOut BIBG;
	public FlashMe BIflasher;
	public AnimatorTriggerer cloudGuy;
	public DialogBubbleController dialogBubble;
	public FadeMeInOut BIArrow;

	public AnimatorTriggerer exhaleFX;
	public AnimatorTriggerer inhaleFX;

	protected float timer;
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected bool canTap;
	
	/// <summary>
	/// Starts at -1 so that the first NextPhase runs phase 0.
	/// </summary>
	protected int currPhase = -1;
	
	public void StartSequence()
	{
		gameObject.SetActive(true);
		currPhase = -1;
		updateDelegate = null;
		
		NextPhase();
	}
	
	public void OnClick()
	{
		if(canTap == false)
			return;
		
		NextPhase();
	}
	
	
	void Start ()
	{
		// Presses before StartSequence are ignored, because canTap starts false.
		PlayerTouchController.GetPTC().AddPressDelegate(OnClick);
	}
	
	void Update ()
	{
		if(updateDelegate != null)
			updateDelegate.Invoke();
	}
	
	protected void UpdateTimer()
	{
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			// The timer removes itself before advancing. Otherwise, once a tap-wait phase began,
			// it would keep advancing on every frame with timer already at or below zero.
			updateDelegate -= UpdateTimer;
			NextPhase();
		}
	}
	
	protected void NextPhase()
	{
		currPhase++;
		
		float newTimer = -1f;
		
		
		switch(currPhase)
		{
		case 0:
			dialogBubble.ShowText("Hello.");
			cloudGuy.BoolPlayTrue("Talk", true);
			break;
		case 1:
			dialogBubble.ShowText("My name is Claude.");
			cloudGuy.BoolPlayTrue("Talk", true);
			break;
		case 2:
			dialogBubble.ShowText("This is a breathing game.");
			break;
		case 3:
			dialogBubble.ShowText("This circle shows you how to breathe.");
			BIBG.FadeIn(0.5f);
			if(BIArrow != null)
				BIArrow.FadeIn();
			if(BIflasher != null)
				BIflasher.Flash(3f);
			break;
		case 4:
			dialogBubble.ShowText("Let me show you an example.");
			if(BIArrow != null)
				BIArrow.FadeOut(0.5f);
			if(BIflasher != null)
				BIflasher.StopFlash();
			break;
		case 5:
			dialogBubble.ShowText("Inhale gently");
			// The demo breath takes 2 + 1.2 + 2.6667 + 1.3333 = 7.2 across phases 5 to 8, and each
			// phase passes its timer to the indicator as well.
			newTimer = 2f;
			breathIndicator.StartRiseAnim(newTimer);
			
			cloudGuy.BoolPlayFalse("Talk", true);
			cloudGuy.BoolPlayTrue("Inhale", true);
			
			inhaleFX.BoolPlayTrue(string.Empty, true);
			break;
		case 6:
			dialogBubble.ShowText("Hold your breath for a moment.");
			
			cloudGuy.BoolPlayFalse("Inhale", true);
			newTimer = 1.2f;
			breathIndicator.StartHold(newTimer);

			inhaleFX.BoolPlayFalse(string.Empty, true);
			
			break;
		case 7:
			dialogBubble.ShowText("Exhale gently.");
			
			cloudGuy.BoolPlayTrue("Exhale", true);
			newTimer = 2.6667f;
			breathIndicator.StartDrop(newTimer);

			exhaleFX.BoolPlayTrue(string.Empty, true);
			break;
		case 8:
			dialogBubble.FadeOut(0.2f);

			cloudGuy.BoolPlayFalse("Exhale", true);
			newTimer = 1.3333f;
			breathIndicator.StartLowHold(newTimer);

			exhaleFX.BoolPlayFalse(string.Empty, true);
			break;
		case 9:
			dialogBubble.ShowText("Great!");
			cloudGuy.BoolPlayTrue("Talk", true);
			break;
			
		case 10:
			dialogBubble.ShowText("Tap the screen when you are ready to breath in.");
			cloudGuy.BoolPlayTrue("Talk", true);
			break;
		default:
			cloudGuy.BoolPlayFalse("Talk", true);
			canTap = false;
			noc.OnTutorialPreEnd();
			dialogBubble.SetTapFMIO(false);
			return;
		}

		// A phase that sets no timer leaves newTimer at -1 and waits for a tap; a positive timer
		// disables tapping until it runs out.
		if(newTimer <= 0f)
		{
			//Allow for skippage
			canTap = true;
			dialogBubble.SetTapFMIO(true);
		}
		else
		{
			dialogBubble.SetTapFMIO(false);
			
			updateDelegate = UpdateTimer;
			timer = newTimer;
			canTap = false;
		}
	}
}

/*
 * Runs the tutorial level's guided sequence as numbered phases. It greets the player, plays a
 * timed demo breath with a coin pickup (phases 2 to 8) and shows a ready prompt. It then hands
 * over to mainCon.StartGame and flies the cloud character out. Prompt buttons call OnYes,
 * SkipTutorial or RepeatTutorial, which set currPhase just before the wanted phase and call
 * NextPhase, and AskRedo resumes at the missed-coin branch. Prompt phases return early with taps
 * off; the others either start UpdateTimer or enable the Tap button.
 */
using UnityEngine;

public class TutorialLevelController : MonoBehaviour 
{
	public AnimatorTriggerer inhaleClouds;
	public AnimatorTriggerer claudeMovement;

	public AnimatorTriggerer cloudGuy;
	public AnimatorTriggerer exhaleFX;
	public AnimatorTriggerer inhaleFX;
	public DialogBubbleController dialogBubble;
	public GameObject showTutorialPrompts;
	public GameObject repeatTutorialPrompts;
	public GameObject failPrompts;

	public PlayerController breathIndicator;
	public FadeMeInOut BIBG;

	public LvlExhaleCombinationBController mainCon;

	public SpriteRenderer fingerSpriteRenderer;
	public Sprite[] fingerSprites;

	public AnimatorTriggerer finishCoin;

	public AnimatorTriggerer exampleMovement;

	public GameObject countdownTimer;
	public Boat360Sprites boat;

	protected float timer;
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected bool canTap;
	
	protected int currPhase = -1;

	#region Important Method
	/// <summary>
	/// Setting 9 makes NextPhase run phase 10 and start the game. Clearing updateDelegate stops a
	/// pending timer from advancing again.
	/// </summary>
	public void SkipTutorial()
	{
		currPhase = 9;
		updateDelegate = null;
		showTutorialPrompts.SetActive(false);
		failPrompts.SetActive(false);
		NextPhase();
	}

	public void OnYes()
	{
		showTutorialPrompts.SetActive(false);
		repeatTutorialPrompts.SetActive(false);
		failPrompts.SetActive(false);
		NextPhase();
	}

	/// <summary>
	/// Setting 1 replays the demo from phase 2.
	/// </summary>
	public void RepeatTutorial()
	{
		currPhase = 1;
		updateDelegate = null;
		repeatTutorialPrompts.SetActive(false);
		failPrompts.SetActive(false);
		NextPhase();
	}

	public void StartSequence()
	{
		gameObject.SetActive(true);
		currPhase = -1;
		updateDelegate = null;
		
		NextPhase();
	}

	/// <summary>
	/// Setting 12 continues with phase 13, the fly-in and the missed-coin message.
	/// </summary>
	public void AskRedo()
	{
		gameObject.SetActive(true);
		currPhase = 12;
		NextPhase();
	}

	public void OnClick()
	{
		//Test if we can progress
		if(canTap == false)
			return;
		
		NextPhase();
	}
	#endregion
	#region Unity methods
	// Use this for initialization
	void Start () 
	{
		PlayerTouchController.GetPTC().AddPressDelegate(OnClick);

		StartSequence();
		// The countdown is hidden after the first phase runs; phase 10 shows it when the game
		// starts.
		countdownTimer.SetActive(false);
	}

	// Update is called once per frame
	void Update () 
	{
		if(updateDelegate != null)
			updateDelegate();
	}
	#endregion
	#region Update delegates

	protected void UpdateBGStuff()
	{
	}

	protected void UpdateTimer()
	{
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			updateDelegate -= UpdateTimer;
			NextPhase();
		}
	}
	#endregion
	#region Text mashup

	protected void NextPhase()
	{
		
		currPhase++;
	
		float newTimer = -1f;

		bool earlyReturn = false;
		
		switch(currPhase)
		{
		case 0:
			dialogBubble.ShowText("We need to get going!");
			cloudGuy.BoolPlayTrue("Talk", true);
			break;
		case 1:
			dialogBubble.ShowText("Let me show you a breath");
			showTutorialPrompts.gameObject.SetActive(true);
			// Waits for the prompt's buttons instead of a tap.
			earlyReturn = true;
			break;
		case 2:
			dialogBubble.FadeOut(0.2f);
			BIBG.FadeIn(0.5f);
			newTimer = 3f;
			breathIndicator.StartRiseAnim(newTimer);
			
			cloudGuy.BoolPlayFalse("Talk", true);
			cloudGuy.BoolPlayTrue("Inhale", true);
			
			inhaleFX.BoolPlayTrue(string.Empty, true);

			finishCoin.Reset("finishCoin_underwaterIdle");
			claudeMovement.BoolPlayTrue(string.Empty, true);

			// Background motion stays on from here until phase 8 turns it off.
			GlobalSettings.bgMoving = true;
			break;
		case 3:
			cloudGuy.BoolPlayFalse("Inhale", true);
			newTimer = 1f;
			breathIndicator.StartHold(newTimer);

			inhaleFX.BoolPlayFalse(string.Empty, true);
			fingerSpriteRenderer.GetComponent<FadeMeInOut>().FadeIn(0.5f);
			fingerSpriteRenderer.sprite = fingerSprites[0];
			
			break;
		case 4:
			cloudGuy.BoolPlayTrue("Exhale", true);
			newTimer = 2.5f;
			// StartDrop gets 4 while this phase's timer is 2.5; phase 5 adds 1.75, so the two
			// phases last 4.25 together.
			breathIndicator.StartDrop(4);

			exhaleFX.BoolPlayTrue(string.Empty, true);

			exampleMovement.TriggerStart();

			fingerSpriteRenderer.sprite = fingerSprites[1];
			break;
		case 5:
			finishCoin.BoolPlayTrue(string.Empty, true);
			newTimer = 1.75f;
			break;
		case 6:

			cloudGuy.BoolPlayFalse("Exhale", true);
			newTimer = 2f;
			breathIndicator.StartLowHold(newTimer);

			exhaleFX.BoolPlayFalse(string.Empty, true);

			fingerSpriteRenderer.sprite = fingerSprites[0];
			finishCoin.TriggerStr("Pickup");

			fingerSpriteRenderer.GetComponent<FadeMeInOut>().FadeOut(0.5f);
			break;

		case 7:

			newTimer = 3f;
			breathIndicator.StartRiseAnim(newTimer);

			cloudGuy.BoolPlayTrue("Inhale", true);

			inhaleFX.BoolPlayTrue(string.Empty, true);

			inhaleClouds.TriggerStart();

			finishCoin.BoolPlayFalse(string.Empty, true);
			break;


		case 8:
			
			cloudGuy.BoolPlayFalse("Inhale", true);
			newTimer = 0.6667f;
			breathIndicator.StartHold(newTimer);
			
			inhaleFX.BoolPlayFalse(string.Empty, true);

			GlobalSettings.bgMoving = false;
			claudeMovement.BoolPlayFalse(string.Empty, true);

			// The boat's spin is reset to 90 here and again at phase 9.
			boat.ResetSpin(90f);
			break;

		case 9:
			// From this prompt, OnYes goes to phase 10 and RepeatTutorial to phase 2.
			dialogBubble.ShowText("Ready?\nThere would be a countdown to inhale when you tap next.");
			
			cloudGuy.BoolPlayTrue("Talk", true);
			cloudGuy.Reset("Cloud_guy_Idle");
			repeatTutorialPrompts.gameObject.SetActive(true);
			boat.ResetSpin(90f);
			earlyReturn = true;
			break;

		case 10:

			dialogBubble.FadeOut(0.2f);

			canTap = false;
			UIController.SetButtonInteractable("Tap", false, false);

			// Taps are off here, so screen presses no longer advance this sequence once the game
			// starts.
			mainCon.StartGame();
			countdownTimer.SetActive(true);

			newTimer = 3f;

			fingerSpriteRenderer.GetComponent<FadeMeInOut>().FadeOut(0.5f);
			break;
		case 11:
			newTimer = 2f;
			claudeMovement.TriggerStr("FlyOut");
			cloudGuy.BoolPlayFalse("Talk", true);
			break;
		case 12:
			// Switches itself off with taps off, so the game's presses don't move the phases on.
			// AskRedo switches it back on.
			gameObject.SetActive(false);
			earlyReturn = true;
			break;
		case 13:

			claudeMovement.TriggerStr("FlyIn");
			
			newTimer = 1f;
			break;

		case 14:
			dialogBubble.ShowText("You missed the coin.");
			cloudGuy.BoolPlayTrue("Talk", true);
			GlobalSettings.bgMoving = false;
			break;
		case 15:
			dialogBubble.ShowText("Can I show you the breath again?");
			cloudGuy.BoolPlayTrue("Talk", true);
			failPrompts.gameObject.SetActive(true);
			earlyReturn = true;
			// Resets to 9, so the fail prompt's buttons act as at the ready prompt: OnYes and
			// SkipTutorial start the game, and RepeatTutorial replays the demo.
			currPhase = 9;
			break;
		}

		// Early-return phases leave the Tap button off and canTap false, so only prompt buttons or
		// AskRedo move them on.
		if(earlyReturn == false)
		{
			if(newTimer <= 0f)
			{
				//Allow for skippage
				UIController.SetButtonInteractable("Tap", true, false);
				canTap = true;
			}
			else
			{
				UIController.SetButtonInteractable("Tap", false, false);
				
				updateDelegate = UpdateTimer;
				timer = newTimer;
				canTap = false;
			}
		}
		else
		{
			canTap = false;
			UIController.SetButtonInteractable("Tap", false, false);
		}
	}
	#endregion
}

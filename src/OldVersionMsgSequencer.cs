/*
 * Shows a message about the update as a run of phases, starting from Start as soon as press
 * handling is registered. Phase 0 is a one-second pause with no text. Phases 1 to 8 each show one
 * line and wait for a tap. The next tap fades the bubble, plays the cloud's exit animation and
 * disables the Tap button. NextPhase decides per phase whether to run a timer or enable tapping,
 * sharing currPhase, timer and canTap with OnClick and UpdateTimer.
 */
using UnityEngine;
using UnityEngine.UI;

public class OldVersionMsgSequencer : MonoBehaviour 
{
	public AnimatorTriggerer cloudInOutAnim;
	public AnimatorTriggerer cloudGuy;
	public DialogBubbleController dialogBubble;

	protected float timer;
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected bool canTap;

	protected int currPhase = -1;

	#region Important Methods
	public void LoadNextScene()
	{
		SceneLoader.LoadScene("Level_Infinite", true);
	}
	
	public void StartSequence()
	{
		gameObject.SetActive(true);
		currPhase = -1;
		updateDelegate = null;
		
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
	void Start ()
	{
		PlayerTouchController.GetPTC().AddPressDelegate(OnClick);

		StartSequence();
	}

	void Update ()
	{
		if(updateDelegate != null)
			updateDelegate();
	}
	#endregion
	#region Update delegates
	protected void UpdateTimer()
	{
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			// The timer removes itself first, so a tap-waiting phase is not advanced again on the
			// next frame.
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

		Debug.Log("PHASE " + currPhase);
		
		switch(currPhase)
		{
		case 0:


			// This is the only timed phase, so taps are off for the opening second.
			newTimer = 1.0f;
			canTap = false;

			break;
		case 1:
			dialogBubble.ShowText("Hello!\nWe’ve just updated Flowy.");
			if(cloudGuy != null)
			{
				cloudGuy.BoolPlayTrue("Talk", true);
			}
			break;
		case 2:			
			dialogBubble.ShowText("A <b>lot</b> has changed!");
			
			break;
		case 3:
			dialogBubble.ShowText("You’re used to moving the boat in  <b>every direction </b> .");
			break;
			
		case 4:
			dialogBubble.ShowText("Now you’ll be moving the boat only horizontally");
			break;
		case 5:
			dialogBubble.ShowText("Breathing out <b>slows down</b> your heart.");
			break;
		case 6:
			dialogBubble.ShowText("Breathing in <b>speeds it up</b>");
			break;
		case 7:
			dialogBubble.ShowText("Focusing on breathing out\nis better for keeping you calm!");
			break;
		case 8:
			dialogBubble.ShowText("Try the new tutorial!\nHave fun!");
			break;

		default:
			dialogBubble.FadeOut(0.2f);
			if(cloudGuy != null)
			{
				cloudGuy.BoolPlayFalse("Talk", true);
			}
			
			canTap = false;

			cloudInOutAnim.TriggerEnd();

			UIController.SetButtonInteractable("Tap", false, false);

			return;

		}


		// The Tap button and canTap are kept in step: both are on for tap phases and both are off
		// while a timer runs.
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

	#endregion
}

/*
 * Runs a one-time practice intro: the character moves in, two dialogue lines advance on tap, then
 * the game starts and the intro hides. A phase that sets a time starts a countdown driven from
 * Update through updateDelegate and blocks taps, and NextPhase runs when it expires. Any other
 * phase waits for a tap while segment is 0. The static hasDonePractice flag makes later calls
 * start the game directly.
 */
using UnityEngine;

public class PracticeModeStarter : MonoBehaviour {

	public LvlCombinationBController lcbc;
	public InLevelClaude claude;
	public DialogBubbleController dbc;

	protected float timer;
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected bool canTap;

	protected int segment;

	protected static bool hasDonePractice = false;
	protected int currPhase = -1;

	public PracticeModeStarter(){}	

	public void DoPracticeMode(){
		if(hasDonePractice){
			lcbc.StartGame(1);
			canTap = false;
			return;
		}

		//kill any levels running
		lcbc.UnhookUpdateDelegate();
		this.gameObject.SetActive(true);

		// Starting at -1 makes the first NextPhase enter phase 0.
		currPhase = -1;
		canTap = true;
		segment = 0;
		updateDelegate = null;
		NextPhase();
	}

	public void UndoPracticeMode(){
		//effectively does nothing if not practice....
		if(!this.gameObject.activeSelf){ return;}

		// Phase 100 makes any later NextPhase hit the default case and return.
		currPhase = 100;
		canTap = false;
		segment = -1;
		updateDelegate = null;
		dbc.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
		claude.Reset();
	}



	public void OnTap()
	{
		
		if(!canTap){return;}
		switch(segment)
		{
		case 0: NextPhase(); break;

		default: break;
		}
	}

	// Use this for initialization
	void Start () {
		
		PlayerTouchController.GetPTC().AddPressDelegate(OnTap);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(updateDelegate != null)
		{
			updateDelegate();
		}
	}

	protected void NextPhase(){

		currPhase ++;

		float time = -1;
		switch(currPhase)
		{
		case 0: time = 2; claude.MoveIn(time); break;
		case 1: dbc.SetTapFMIO(true); dbc.ShowText("Welcome to practice mode - it never ends!");
				claude.DoTalk();	break;
		case 2: dbc.ShowText("This lets you concentrate on your breathing. Touch the menu button to quit when you've practiced enough.");	break;
		case 3: time = 0.5f; claude.StopTalk(); dbc.FadeOut(0.2f); lcbc.StartGame(1);	break;
		case 4: dbc.gameObject.SetActive(false);
				// Setting segment to -1 makes OnTap ignore taps, even though canTap is set true
				// below.
				this.gameObject.SetActive(false); segment = -1; hasDonePractice = true;	break; 
		default: return;
		}

		// Example: phase 3 sets 0.5 seconds, so UpdateTimer calls NextPhase half a second later
		// and the intro hides.
		if(time >= 0)
		{
			timer = time; updateDelegate = UpdateTimer; canTap = false;
		}else{
			canTap = true;
		}


		
	}

	protected void UpdateTimer()
	{
		timer -= Time.deltaTime;
		if(timer <= 0)
		{
			updateDelegate = null;
			NextPhase();
		}
	}

}

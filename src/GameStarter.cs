/*
 * Runs the start screen before a level. Without a pending tutorial the boat moves freely and a
 * swipe hint cycles on and off; with one, the start-screen props are removed. Reaching the play
 * pickup, or calling StartPractice, triggers StartScroll, whose two-second ScrollStuffIn swaps the
 * scenery, deactivates this object and starts module moduleToStart (0 real, 1 practice) through
 * lcbc or practiceModeStarter. Once this object is inactive, StartRealGame and StartPractice
 * restart the level directly instead.
 */
using UnityEngine;

public class GameStarter : MonoBehaviour {
	protected static GameStarter gameStarter;
	/// <summary>
	/// This flag is static, so it outlives the instance and lets a later start screen go straight
	/// to the swipe-hint cycle.
	/// </summary>
	protected static bool hasStarted = false;

	protected Vector3 stuffOri;
	protected Vector3 outOri;
	public Transform stuffToScrollIn;
	public Transform stuffToScrollOut;
	public Vector3 scrollFrom;
	public Vector3 scrollTo;
	public PlayPickup playPickup;
	public Transform playRing;
	public LvlCombinationBController lcbc;
	public GameObject bigPlayImg; //this is the main one
	public InLevelClaude claude;
	public FadeMeInOut biFMIO; //big image
	public GameObject beach;
	public PlayerBoatMovement pbm;
	public GameObject swipeFingerUp;
	public CloudsScroller cloudScroller;

	public FadeMeInOut boatShadow;

	public ScrollPanelBase topScore;
	public ScrollPanelBase practiceMode;
	public PracticeModeStarter practiceModeStarter;

	public StarterArrow starterArrow;

	public float idleTime = 10f;
	protected float timer = 2f;
	protected float startTime = 2f;
	protected bool canBoatMove = false;
	
	protected GlobalSettings.DelegateVoid updateDelegate;

	protected bool fromFirstLoad = false;
	protected int moduleToStart = 0;

	protected bool hasTouched = false;

	public static bool HasStarted(){
		return hasStarted;
	}

	public void StartScroll (bool bigPlay = true) {
		timer = 2f;
		updateDelegate = new GlobalSettings.DelegateVoid (ScrollStuffIn);
		biFMIO.FadeIn (2f);
		if (bigPlay && !fromFirstLoad) {
			bigPlayImg.SetActive (true);
		}
		swipeFingerUp.SetActive (false);
		if (topScore != null) {
			topScore.ScrollOut ();
		}
		hasStarted = true;
		if(starterArrow != null) {
			starterArrow.canMove = false;
		}

		PlayerMetaData.FirstTimeDone ();
	}

	public void StartRealGame () {
		// This only acts when practice was selected earlier, since moduleToStart stays 0
		// otherwise, and not when the boat has no health left.
		if(moduleToStart == 0 || pbm.health <= 0) {
			return;
		}
		if(practiceModeStarter != null) {
			practiceModeStarter.UndoPracticeMode();
		}
		moduleToStart = 0;

		practiceMode.ScrollOut ();
		// An inactive object means the scroll-in already finished, so the level restarts in place
		// without the start screen.
		if(!gameObject.activeInHierarchy) {
			lcbc.StartGame(0);
			cloudScroller.StartScroll (2f);
			claude.Reset (false);
			claude.MoveIn (2f);
			pbm.StopMovement ();
			pbm.ResetHealth();
			return;
		}
		// Delegate equality compares method and target, so this returns while the scroll-in is
		// already running.
		if(updateDelegate == new GlobalSettings.DelegateVoid (ScrollStuffIn)) {
			return;
		}
		StartScroll ();
	}

	public void StartPractice () {
		if(pbm.health <= 0) {
			return;
		}
		moduleToStart = 1;
		practiceMode.ScrollIn ();
		if(!gameObject.activeInHierarchy) {
			if(practiceModeStarter == null) {
				lcbc.StartGame(1);
			} else {
				practiceModeStarter.DoPracticeMode ();
			}
			cloudScroller.StartScroll (2f);
			claude.Reset (false);
			claude.MoveIn (2f);
			pbm.StopMovement ();
			return;
		}
		canBoatMove = false;
		if(updateDelegate == new GlobalSettings.DelegateVoid (ScrollStuffIn)) {
			return;
		}
		playPickup.FadeOutAll (0.5f);
		StartScroll (false);
	}

	void OnDestroy () {
		if (gameStarter == this) {
			gameStarter = null;
		}
	}

	void Awake () {
		gameStarter = this;
	}
	

	void Start () {
		GlobalSettings.moveTimescale = 1f;
		stuffOri = stuffToScrollIn.position;
		outOri = stuffToScrollOut.position;
		stuffToScrollIn.position = scrollFrom;
		if (!NewNewFirstLoad.HasTutorial()) {
			pbm.StartMove(ModuleFinishLine.TYPE.FOLLOW, false);
			canBoatMove = true;
			swipeFingerUp.SetActive (true);
			GlobalSettings.bgMoving = false;
			if(hasStarted) {
				updateDelegate = new GlobalSettings.DelegateVoid (UpdateSwipeFingerLoopManage);
				// The hint stays up for this long before UpdateSwipeFingerLoopManage hides it.
				timer = 3.467f;
			}
		} else {
			fromFirstLoad = true;
			stuffToScrollOut.gameObject.SetActive (false);
			if (playRing != null) {
				playRing.position += Vector3.right * 14f;
				playRing.gameObject.SetActive(false);
			}
			if (playPickup != null) {
				playPickup.DisableAll ();
			}
			if(beach != null) {
				beach.transform.position += Vector3.down * 10f;
				Destroy (beach);
				beach = null;
				Destroy (boatShadow.gameObject);
				boatShadow = null;
			}
			Destroy (topScore.gameObject);
			topScore = null;
		}
	}
	
	void Update(){
		if (updateDelegate != null) {
			updateDelegate ();
		}
		UpdateBoatMove ();
	}
	
	protected void ScrollStuffIn () {
		timer -= Time.deltaTime;
		if (timer < 0f) {
			timer = 0f;
		}
		float frac = timer / startTime;
		// Squared easing: with startTime 2, timer 1 gives frac 0.5 and a 0.75 lerp, so most of the
		// move happens early.
		stuffToScrollIn.position = Vector3.Lerp (scrollFrom, stuffOri, 1f-frac*frac); //lerp so fast you can think it's a delay |o/
		stuffToScrollOut.position = Vector3.Lerp (outOri, scrollTo, 1f-frac*frac);
		if (timer <= 0f) {
			canBoatMove = false;
			pbm.StopMovement();
			pbm.ResetHealth ();
			updateDelegate = null;
			gameObject.SetActive (false);
			// Practice runs through practiceModeStarter when one is set; otherwise lcbc starts the
			// module by index.
			if(moduleToStart != 1 || practiceModeStarter == null) {
				lcbc.StartGame (moduleToStart);
			} else {
				practiceModeStarter.DoPracticeMode ();
			}
			if (!fromFirstLoad) {
				claude.MoveIn (2f);
			}

			if (boatShadow != null && boatShadow.GetIsIn ()) {
				boatShadow.FadeOut (0.5f);
			}

			if (topScore != null) {
				Destroy (topScore.gameObject);
				topScore = null;
			}
		}
	}


	protected void UpdateBoatMove(){
		if (!canBoatMove) {
			return;
		}
	}

	protected void UpdateSwipeFingerLoopManage () {
		timer -= Time.deltaTime;
		if(timer <= 0f) {
			updateDelegate -= UpdateSwipeFingerLoopManage;
			swipeFingerUp.SetActive (false);
			// Adding idleTime to a timer already below zero means the hidden period is idleTime
			// measured from the expiry.
			timer += idleTime;
			updateDelegate += UpdateWaitInput;
		}
	}

	protected void UpdateWaitInput () {
		timer -= Time.deltaTime;
		if(timer <= 0f) {
			swipeFingerUp.SetActive (true);
			// Removing itself leaves the hint shown until the next StartScroll hides it.
			updateDelegate -= UpdateWaitInput;
		}
	}
}

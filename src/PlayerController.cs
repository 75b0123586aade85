/*
 * Holds one static player instance that other code reaches through static helpers for health,
 * position and pressed position, and drives a breathing animation on the overlay objects. Each
 * Start* method sets a duration, resets animTimer and installs one per-frame delegate, which
 * Update then runs. The rise grows overlay1 and overlay2 from zero and records the reached scale
 * in animGrowStop, which the drop shrinks back to zero. The hold phases only advance the timer
 * while the matching circle rotates.
 */
using UnityEngine;
using System.Collections.Generic;

// The one place a breathing is directed
public class PlayerController : MonoBehaviour {
	/// <summary>
	/// This is set in Awake, so before any instance wakes the static helpers return defaults (0 or
	/// a zero vector) or do nothing.
	/// </summary>
	public static PlayerController playerController;

	public int health = 1000;
	protected int maxHealth;

	public BICircleController innerCircle;
	public BICircleController outerCircle;

	protected UnityEngine.Vector3 pressedPos;

	protected delegate void UpdateDelegate();
	protected UpdateDelegate updateAnimDelegate;
	public GameObject overlay1, overlay2, overlay3;
	protected float animTimer;
	protected float animMaxTimer;
	protected UnityEngine.Vector3 animGrowStop;

	protected List<UnityEngine.Vector3> outerCircleCoord;
	protected List<UnityEngine.Vector3> innerCircleCoord;

	protected float recFramerate = 0.03f;

	/// <summary>
	/// Each hit subtracts val from health and reports -1 to the first PlayerBoatMovement found,
	/// whatever val is.
	/// </summary>
	public static void PingDamage( int val = 1 ) {
		if( PlayerController.playerController == null ) {
			return;
		}
		PlayerController.playerController.health -= val;
		// A hit also costs the boat a heart: the hearts and the level's death check read its health.
		PlayerBoatMovement boat = FindObjectOfType<PlayerBoatMovement>();
		if( boat != null ) {
			boat.PingObstacle( -1 );
		}
	}

	public static int GetLife() {
		if( PlayerController.playerController == null ) {
			return 0;
		} else {
			return PlayerController.playerController.health;
		}
	}

	/// <summary>
	/// Health is capped at the value captured in Start; for example, health 990 with maxHealth 1000
	/// and AddLife(25) gives 1000.
	/// </summary>
	public static int AddLife( int val ) {
		if( PlayerController.playerController == null ) {
			return 0;
		} else {
			PlayerController.playerController.health = Mathf.Min(
					PlayerController.playerController.maxHealth,
					PlayerController.playerController.health
					+ val );
			return PlayerController.playerController.health;
		}
	}

	public static UnityEngine.Vector3 GetPlayerPos() {
		if( PlayerController.playerController == null ) {
			return Vector3.zero;
		} else {
			return PlayerController.playerController.transform.position;
		}
	}

	public static void StartRiseAnim() {
		if( playerController != null ) {
			playerController.StartRiseAnim( BreathingCalculator.GetInhaleDuration() );
		}
	}

	// can't use overloaded inheritable, use static instead
	public static void S_Reset() {
		if( PlayerController.playerController == null ) {
			return;
		}
		PlayerController.playerController.Reset();
	}

	public static void AddPressedPos( UnityEngine.Vector3 val,
			bool reset = false ) {
		if (PlayerController.playerController == null) {
			return;
		}
		// With reset, the stored position is replaced but takes the player's own z so it stays on
		// the player's plane; otherwise val is added as a delta.
		if (reset) {
			val.z = PlayerController.playerController.transform.position.z;
			PlayerController.playerController.pressedPos = val;
		} else {
			PlayerController.playerController.pressedPos += val;
		}
	}


	/// <summary>
	/// This also sets animGrowStop, so a following drop shrinks from this scale.
	/// </summary>
	public void SetOverlayScale(float scale){
		overlay1.transform.localScale = scale * UnityEngine.Vector3.one;;
		overlay2.transform.localScale = scale * UnityEngine.Vector3.one;;
		animGrowStop = scale * UnityEngine.Vector3.one;
	}
	public void ResetAnim() {
		updateAnimDelegate = null;
		animTimer = 0;
		overlay1.transform.localScale = UnityEngine.Vector3.zero;
		overlay2.transform.localScale = UnityEngine.Vector3.zero;
		overlay3.transform.localScale = UnityEngine.Vector3.zero;
	}

	// anim happen when breath input
	public void StartRiseAnim( float time ) {
		updateAnimDelegate = UpdateAnimRise;
		animMaxTimer = time;
		animTimer = 0;
	}

	// anim happen when a breathe state(inhale), ends
	public void StartHold( float time ) {
		updateAnimDelegate = UpdateAnimHold;
		animMaxTimer = time;
		animTimer = 0;
		innerCircle.StartRotate( time );
	}
		
	public void StartDrop( float time ) {
		updateAnimDelegate = UpdateAnimDrop;
		animMaxTimer = time;
		animTimer = 0;
	}

	public void StartLowHold( float time ) {
		updateAnimDelegate = UpdateAnimLowHold;
		animMaxTimer = time;
		animTimer = 0;
		outerCircle.StartRotate( time );
	}

	public void Reset() {
		overlay1.transform.localScale = UnityEngine.Vector3.zero;
		overlay2.transform.localScale = UnityEngine.Vector3.zero;
		overlay3.transform.localScale = UnityEngine.Vector3.zero;
	}

	// Use this for initialization
	protected void Awake () {
		playerController = this;
		Reset();
	}
	
	// Use this for initialization
	void Start () {
		// maxHealth is the inspector health as of Start, and AddLife uses it as the cap.
		maxHealth = health;
	}
	
	// Update is called once per frame
	void Update () {
		if( updateAnimDelegate != null ) {
			updateAnimDelegate();
		}
	}

	protected void UpdateAnimRise() {
		animTimer += Time.deltaTime;
		// Clamping holds the scale at 1 once the rise duration has passed; for example, 1 s into a
		// 2 s inhale gives scale 0.5.
		if( animTimer > animMaxTimer ) {
			animTimer = animMaxTimer;
		}
		UnityEngine.Vector3 scale = UnityEngine.Vector3.one * animTimer / animMaxTimer;
		overlay1.transform.localScale = scale;
		overlay2.transform.localScale = scale;
		animGrowStop = scale;
	}

	protected void UpdateAnimHold(){
		animTimer += Time.deltaTime;
		if( animTimer > animMaxTimer ) {
			animTimer = animMaxTimer;
		}

		// A zero duration is raised to 0.1 s for later frames; this phase changes no scale.
		if (animMaxTimer == 0) {
			animMaxTimer = 0.1f;
		};
	}


	protected void UpdateAnimDrop() {
		animTimer += Time.deltaTime;
		// When the drop ends the delegate clears itself, and the scale computed below is then
		// zero.
		if( animTimer > animMaxTimer ) {
			animTimer = animMaxTimer;
			updateAnimDelegate = null;
		}
		// Replacing a zero duration before the division avoids dividing by zero; with animGrowStop
		// 1 and 0.5 s elapsed of 1 s, the scale is 0.5.
		if (animMaxTimer == 0) {
			animMaxTimer = 0.1f;
		};
		UnityEngine.Vector3 scale = animGrowStop * (animMaxTimer - animTimer) / animMaxTimer;
		overlay1.transform.localScale = scale;
		overlay2.transform.localScale = scale;
	}

	protected void UpdateAnimLowHold() {
		animTimer += Time.deltaTime;
		if (animTimer > animMaxTimer) {
			animTimer = animMaxTimer;
			updateAnimDelegate = null;
		}
		if (animMaxTimer == 0) {
			animMaxTimer = 0.1f;
		};
	}
}

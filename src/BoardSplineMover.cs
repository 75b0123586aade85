/*
 * Drives a board along a downward path in three phases: an entry slide into its origin started by
 * MoveToOrigin, a drift at a speed derived from the spline's vertical span and the calibrated
 * inhale, and an end phase from MoveToOffscreen that re-enables the WaterBGSegment component. The
 * spline is one static VectorLine shared by all instances. Each Awake rebuilds it and the static
 * finish-coin cache from that board's own waypoints, so the last board to wake wins. deltaMoved
 * publishes each step's shift, which DistanceCounter subtracts from the boat's movement.
 */
using UnityEngine;
using Vectrosity;

public class BoardSplineMover : MonoBehaviour {
	protected static VectorLine theLine;
	protected Rigidbody2D rb2d;
	public bool doOffset = true;
	public Vector3 offsetPos = new Vector3(0f, 6f, 0f);
	public static Vector3 deltaMoved;
	public static Vector3 boardVelocity;
	protected float timer;
	protected Vector3 targetMove;
	protected float startTime = 0.1f;
	protected bool initMove;
	protected bool endMove;
	protected float currFrac;
	protected WaterBGSegment wbgs;

	protected Vector3 startMove;
	public static bool currHasWPs = false;
	public Transform[] waypoints;
	public Transform finishCoinPos;

	protected float avgYSpd;

	/// <summary>
	/// Average downward speed is the spline's vertical span divided by the calibrated inhale, so a
	/// span of 12 and an inhale of 3 gives 4. It is 0 before any board has built the line.
	/// </summary>
	public static float GetAverageYSpeed(){
		if(theLine == null) {
			return 0f;
		}
		return GetYDistance()/BreathingCalculator.GetCalibratedInhale();
	}
	public static float GetYDistance(){
		if(theLine == null) {
			return 0f;
		}
		return(Mathf.Abs((theLine.GetPoint3D01(0f)-theLine.GetPoint3D01(1f)).y));
	}

	public static Vector3 GetLastWP(){
		if(theLine == null) {
			return Vector3.zero;
		}
		return(theLine.GetPoint3D01(1f));
	}
	/// <summary>
	/// The spline stores each waypoint as the first waypoint minus that one, so negating x and y
	/// turns the end point back into the last waypoint's offset from the first. It returns zero
	/// when the current board has fewer than two waypoints.
	/// </summary>
	public static Vector3 GetLastWPReverse(){
		if(theLine == null || !currHasWPs) {
			return Vector3.zero;
		}
		Vector3 retVal = theLine.GetPoint3D01 (1f);
		retVal.x *= -1;
		retVal.y *= -1;

		return retVal;
	}

	protected static Vector3 currFinishCoinPos = Vector3.zero;
	/// <summary>
	/// The position cached in Awake is preferred, and a zero vector counts as unset, which falls
	/// back to the reversed last waypoint.
	/// </summary>
	public static Vector3 GetFinishCoinPos(){
		if (theLine == null) {
			return Vector3.zero;
		}
		if(currFinishCoinPos != Vector3.zero) {
			return currFinishCoinPos;
		}
		return GetLastWPReverse ();
	}

	void OnDrawGizmos () {
		if (waypoints != null) {
			if(waypoints.Length > 0) {
				Gizmos.DrawSphere (waypoints [0].position, 0.2f);
			}
			for (int i = 1; i < waypoints.Length; i++) {
				Gizmos.DrawLine (waypoints [i - 1].position, waypoints [i].position);
				Gizmos.DrawSphere (waypoints [i].position, 0.2f);
			}
		}
	}
	public void StartBoardMove(float timeLeft, float totalTime){
		// Starts the fraction partway along so the board finishes together with the timer, for
		// example timeLeft 1 of totalTime 4 gives 0.75.
		currFrac = 1f - timeLeft/totalTime;
		targetMove = theLine.GetPoint3D01 (currFrac);
		timer = timeLeft;
		startTime = totalTime;
		initMove = false;
		// The move sets off here, also for a board held while the game waited for the press.
		if(rb2d != null) {
			rb2d.velocity = Vector2.down * avgYSpd;
		}
	}
	/// <summary>
	/// Velocity is only set when this call ends an entry slide, so a board that is already drifting
	/// keeps its speed.
	/// </summary>
	public void MoveToSplineFrac(float frac) {
		currFrac = frac;
		targetMove = theLine.GetPoint3D01 (frac);
		if(initMove && rb2d != null) {
			rb2d.velocity = Vector2.down * avgYSpd;
		}
		initMove = false;
	}
	/// <summary>
	/// The board is placed startTime*avgYSpd above the target, so the FixedUpdate lerp moves at
	/// avgYSpd and matches the drift that follows. For example, inTime 2 at speed 4 starts 8 units
	/// higher.
	/// </summary>
	public void MoveToOrigin(float inTime, float upOffset = 0f){
		targetMove = Vector3.up * upOffset;
		if (doOffset) {
			targetMove += offsetPos;
		}
		timer = startTime = inTime;
		initMove = true;
		// A non-positive time still leaves startTime positive for the timer/startTime fractions,
		// while the timer ends the entry on the next physics step.
		if (inTime <= 0f) {
			startTime = 0.1f;
		}
		transform.position = targetMove + Vector3.up * startTime*avgYSpd;
		startMove = transform.position;
	}
	public void MoveToOffscreen(float inTime){
		endMove = true;
		targetMove = transform.position + Vector3.up * 9.6f; //assuming cam size is 7.2f
		deltaMoved = Vector3.zero;
		timer = startTime = inTime;
		if (inTime <= 0f) {
			startTime = 0.1f;
		}
	}

	void OnDestroy () {
	}

	// Use this for initialization
	void Awake () {
		rb2d = GetComponent<Rigidbody2D>();
		wbgs = GetComponent<WaterBGSegment>();
		if(wbgs != null) {
			wbgs.enabled = false;
		}
		
		InitTrack();

		startMove = transform.position;
		if(waypoints == null || waypoints.Length <= 1) {
			currHasWPs = false;
		} else {
			currHasWPs = true;
		}
		if (finishCoinPos != null) {
			currFinishCoinPos = finishCoinPos.localPosition;
			if(doOffset) {
				currFinishCoinPos += offsetPos;
			}
		} else {
			if(currHasWPs) {
				currFinishCoinPos = theLine.GetPoint3D01 (1f);
				currFinishCoinPos.x *= -1f;
				currFinishCoinPos.y *= -1f;
				if(doOffset) {
					currFinishCoinPos += offsetPos;
				}
			} else {
				currFinishCoinPos = Vector3.zero;
			}
		}

		avgYSpd = (Mathf.Abs((theLine.GetPoint3D01(0f)-theLine.GetPoint3D01(1f)).y)
		           /BreathingCalculator.GetCalibratedInhale());
	}
	// Use this for initialization
	void Start () {
		startMove = transform.position;
	}
	
	void FixedUpdate () {
		if(GlobalSettings.gamePaused) {
			return;
		}

		
		// During the entry slide the board lerps from startMove to targetMove as the timer runs
		// down and records each step in deltaMoved. When the timer expires it switches to the
		// constant downward velocity.
		if(initMove) {
			timer -= Time.deltaTime;
			if (timer <= 0f) {
				timer = 0f;
				initMove = false;
				if(rb2d != null) {
					rb2d.velocity = Vector2.down * avgYSpd;
				}
			} else {
				Vector3 entryPos = Vector3.Lerp (startMove, targetMove, 1f - timer/startTime);
				deltaMoved = entryPos - transform.position;
				if(rb2d != null) {
					rb2d.MovePosition (entryPos);
				} else {
					transform.position = entryPos;
				}
			}
		} else if(endMove) {
			if(wbgs != null && !wbgs.enabled) {
				wbgs.enabled = true;
			}
		} else {
			if(currFrac < 1f) {
				UpdateMove();
			} else {
				if(wbgs != null && !wbgs.enabled) {
					wbgs.enabled = true;
				}
			}
		}
	}
	protected void UpdateMove () {
		// With too few waypoints, or at fraction 0, the board only drifts under its rigidbody
		// velocity, which is set here while the water segment is still off.
		if(waypoints == null || waypoints.Length <= 1 || currFrac == 0f) {
			if(wbgs != null && !wbgs.enabled) {
				if(rb2d != null) {
					rb2d.velocity = Vector2.down * avgYSpd;
				}
			}
			return;
		}
		if(wbgs != null && wbgs.enabled) {
			wbgs.enabled = false;
		}
		timer -= Time.fixedDeltaTime;
		// The fraction grows as the timer drains, so startTime 4 with timer 1 samples 0.75. Only
		// deltaMoved is updated from it.
		Vector3 splinePos = theLine.GetPoint3D01 (1f - timer/startTime);
		deltaMoved = splinePos - transform.position;
	}

	protected void InitTrack () {
		float width = 12f;
		int pntCount = 20;
		Material mat = null;
		if(theLine == null) {
			theLine = new VectorLine ("TheLine", new Vector3[pntCount],
			                          mat, width,
			                          LineType.Continuous, Joins.Weld);
			theLine.useViewportCoords = false;
			theLine.collider = false;
		}
		CreateSpline();
	}
	private void CreateSpline () {
		if (waypoints.Length == 0) {
			return;
		}
		Vector3[] points;
		int firstWPIdx = 0;
		if(!doOffset) {
			points = new Vector3[waypoints.Length];
		} else {
			points = new Vector3[waypoints.Length+1];
			points[0] = offsetPos;
			firstWPIdx = 1;
		}
		for (int i = 0; i < waypoints.Length; i++) {
			// Waypoints at y 0, 10 and 20 give points 0, -10 and -20, so the spline descends. With
			// doOffset, offsetPos (0,6,0) is prepended and the span becomes 26.
			points [i+firstWPIdx] = waypoints [0].position - waypoints [i].position;
		}
		
		theLine.MakeSpline(points);
	}
}

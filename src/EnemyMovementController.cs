/*
 * Steers an object each physics step along a unit direction vector. It either homes on a target,
 * optionally through A* waypoints, or, while the global hold flag is set, turns to a randomized
 * heading and drifts. Update runs UpdateBehaviour, which only chooses the movement delegate that
 * FixedUpdate calls; those delegates share direction, target and targetShort. Init sets the
 * target, and Start falls back to the player's position when no Init call came first. Homing
 * refreshes target on a timer and asks the Seeker for a path, whose callback replaces the waypoint
 * list.
 */
using UnityEngine;
using Pathfinding;

// This class determines the movement of an enemy.
public class EnemyMovementController: MonoBehaviour {

	protected enum STATE {ATTACKING, HOLDING}
	protected STATE currState = STATE.ATTACKING;

	public bool rotateWhenMove = false; // if true, rotates towards direction when moving
	public bool usePathfinding = false;
	public bool homing = true; // default behavior is to home in
	public bool midScreenByStart = false;
	public float homingUpdateRate = 0.5f; 
	public float rotRate = 60f; 

	public float speed = 1f; // standard speed that this thing has
	protected float speedScale = 1f; // speed expressed as multiple of base speed; i.e. 2 = 2x base speed


	protected Vector3 direction = new Vector3();
	protected float seekerPathDist = 0.5f;

	protected float homingTimer = 0f;

	protected Vector3 target;
	protected Vector3 targetShort;
	protected Seeker seeker;
	protected Path seekerPath;
	protected int pathIdx = 0;

	protected GameObject homingTarget = null;

	protected Vector3 holdingDir;

	protected bool hasInit = false;

	protected GlobalSettings.DelegateVoid movementDelegate;
	protected GlobalSettings.DelegateVoid updateDelegate;

	public virtual void Init(GameObject targetMove) {
		currState = STATE.ATTACKING;

		movementDelegate = UpdateStandardMovement;
		homingTarget = targetMove;
		hasInit = true;

		if (midScreenByStart) {
			float dist = Vector3.Distance (this.transform.position, targetMove.transform.position);
			if (BreathController.S_GetTimer () > 0) {
				// Sizes speed so the enemy covers about half the distance while the breath timer
				// runs, plus 20%: 10 units away with a timer of 5 gives 10 / 2 / 5 * 1.2 = 1.2.
				speed = dist / 2 / BreathController.S_GetTimer () * 1.2f;
			}
		}
	}

	public virtual void Init(Vector3 target, int randomSeed = -1) {
		currState = STATE.ATTACKING;

		movementDelegate = UpdateStandardMovement;
		this.target = target;
		hasInit = true;

		if (midScreenByStart) {
			float dist = Vector3.Distance (this.transform.position, this.target);
			if (BreathController.S_GetTimer () > 0) {
				// Here the whole distance is spread over the timer plus one: 10 units with a timer
				// of 5 gives 10 / 6 ≈ 1.67. The guard keeps a zero or negative timer from changing
				// speed.
				speed = dist / (BreathController.S_GetTimer () + 1);
			}
		}
	}

	public Vector3 GetTarget() {
		return target;
	}

	public Vector3 GetDirection() {
		return direction;
	}

	private void Awake() {
		// If no Seeker is attached, UpdateHoming skips path requests and the enemy homes in a
		// straight line.
		seeker = GetComponent<Seeker>();
		updateDelegate = UpdateBehaviour;
	}

	private void Start() {
		if (!hasInit) {
			// An enemy placed without an Init call still gets a target: the player's position at
			// Start.
			Init(PlayerController.GetPlayerPos());
		}
	}

	private void Update() {
		if (updateDelegate != null) {
			updateDelegate();
		}
	}

	// UPDATE FOR MOVEMENT
	private void FixedUpdate() {
		if (movementDelegate != null) {
			// Runs in FixedUpdate, so the Time.deltaTime read by the delegates is the fixed step.
			movementDelegate();
		}
	}
		
	#region BEHAVIOUR METHODS
	
	// NOTE: ADJUST MOVEMENT DELEGATES BASED ON UPDATE LOGIC
	protected virtual void UpdateBehaviour() {
		// Only the delegate is swapped here; the state flag and the randomized heading change
		// inside the delegate on its first run.
		if (GlobalSettings.enemyHold) {
			if (movementDelegate != UpdateHoldingMovement) {
				movementDelegate = UpdateHoldingMovement;
			}
		} else {
			movementDelegate = UpdateStandardMovement;
		}
	}

	protected void UpdateStandardMovement () {
		if (currState != STATE.ATTACKING) {
			currState = STATE.ATTACKING;
		}

		// Passing true skips the hold distance check in DoMovement, because holding is handled by
		// choosing a different delegate.
		DoMovement(true);
	}

	protected virtual void UpdateHoldingMovement() {
		if (currState != STATE.HOLDING) {
			currState = STATE.HOLDING;

			// Randomize the holding direction (facing to away-ish from player
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			// Turns the heading 180° plus up to ±90°: a heading of 0° becomes one between 90° and
			// 270°, so x is never positive.
			angle += 180f + Random.Range(-90f, 90f);

			direction.y = Mathf.Sin(angle * Mathf.Deg2Rad); 
			direction.x = Mathf.Cos(angle * Mathf.Deg2Rad);
			direction.z = 0;
			direction.Normalize();

			Vector3 rot = this.transform.eulerAngles;
			rot.z = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			this.transform.eulerAngles = rot;

		}
		// Position advances every step, but the heading is re-randomized only on entry to HOLDING.
		this.transform.position += direction * this.speed * this.speedScale * Time.deltaTime * GlobalSettings.moveTimescale;
	}

	protected virtual void DoMovement(bool ignoreHold = false) {
		if (!ignoreHold && GlobalSettings.enemyHold) {
			// Slow-movement mode - enemies walk towards player for a set distance
			if (Vector3.Distance(this.transform.position, PlayerController.GetPlayerPos()) < 2f) {
				// Within 2 units of the player the step ends early, before any homing or moving.
				return;
			}
		}

		if (homing) {
			// Runs before the waypoint step so that a fresh targetShort from UpdateHoming is
			// overridden by the current waypoint when a path exists.
			UpdateHoming();
		}

		if (usePathfinding && seekerPath != null && pathIdx < seekerPath.vectorPath.Count) {
			targetShort = seekerPath.vectorPath[pathIdx];
			// At most one waypoint is passed per step, once the enemy is within seekerPathDist
			// (0.5) of it.
			if (Vector3.Distance(this.transform.position, seekerPath.vectorPath[pathIdx]) < seekerPathDist) {
				pathIdx++;
			}
		}

		if (usePathfinding || homing) {
			Vector3 rot = this.transform.eulerAngles;
			Vector3 toTarget = (targetShort - this.transform.position).normalized;

			// Turns the heading by at most rotRate degrees per scaled second; rotRate 60 and a
			// 0.02 step give 1.2° per call. The large magnitude allowance plus normalize keeps a
			// unit vector.
			direction = Vector3.RotateTowards(direction, toTarget.normalized, 
				rotRate * Time.deltaTime * GlobalSettings.moveTimescale * Mathf.Deg2Rad, 
				999f).normalized;
				
			rot.z = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

			if (rotateWhenMove) {
				this.transform.eulerAngles = rot;
			}
		}
		// Without homing or pathfinding, the heading set elsewhere is used unchanged.
		this.transform.position += direction * this.speed * this.speedScale * Time.deltaTime * GlobalSettings.moveTimescale;
	}
	
	protected virtual void UpdateHoming(bool pathFind = true) {
		// homingTimer starts at 0, so the first call re-targets at once; after that it fires every
		// homingUpdateRate scaled seconds, so 0.5 gives twice per second.
		homingTimer -= Time.deltaTime * GlobalSettings.moveTimescale;
		if (homingTimer > 0) {
			return;
		}

		homingTimer = homingUpdateRate;

		if (homingTarget != null) {
			target = homingTarget.transform.position;
		}
		// Steers straight at the target until a path arrives and DoMovement swaps in its
		// waypoints.
		targetShort = target;
		if (pathFind && seeker != null) {
			seeker.StartPath(this.transform.position, target, SeekerCallback);
		}
	}

	protected void SeekerCallback (Path p) {
		// Each new path starts again from its first waypoint.
		seekerPath = p;
		pathIdx = 0;
	}
	#endregion
}

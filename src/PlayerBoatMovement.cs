using UnityEngine;

/// <summary>
/// The player's boat, on the "Ship"-tagged collider. It is steered in one of the
/// ModuleFinishLine.TYPE ways, takes hits from obstacles, and passes collected points on to the
/// score.
/// </summary>
public class PlayerBoatMovement : MonoBehaviour {
	/// <summary>
	/// Mirrors the live boat's health, for readers without a boat reference (HeartContainer and the
	/// level controller's death check).
	/// </summary>
	public static int s_health = 3;

	/// <summary>
	/// The value set here is also the full health that ResetHealth restores.
	/// </summary>
	public int health = 3;

	public GameObject explosionBad;

	// Top speeds in world units per second: sideways, up/down, and overall.
	public float maxSpeed = 100f;
	public float sideSpeed = 7f;
	public float upSpeed = 3f;

	protected int maxHealth = 3;
	protected int defaultDmg = 1;
	/// <summary>
	/// Seconds after a hit during which further hits are refused.
	/// </summary>
	protected float hitInvulTime = 1f;
	/// <summary>
	/// Fraction of the distance to the target closed per second, before the top speeds cap it.
	/// </summary>
	protected float steerGain = 5f;
	/// <summary>
	/// A flick sends the boat this many times the flicked distance.
	/// </summary>
	protected float flickScale = 1f;
	protected float edgeMargin = 0.5f;
	protected float routeReachDist = 0.2f;

	protected ModuleFinishLine.TYPE moveType = ModuleFinishLine.TYPE.FOLLOW;
	/// <summary>
	/// True while the finger (or a route) steers the boat.
	/// </summary>
	protected bool moving = false;
	protected bool hasTarget = false;
	protected Vector3 target;

	protected bool joyHeld = false;
	protected Vector3 joyOrigin;
	protected Vector3 joyStick;

	protected Vector3[] route;
	protected int routeIdx;

	protected Vector3 startPos;
	protected Vector3 prevPos;
	protected Vector3 resetFrom;
	protected float resetTimer = 0f;
	protected float resetDuration = 0f;

	protected bool shielded = false;
	protected float invulTimer = 0f;
	protected bool underwater = false;

	void Awake() {
		startPos = prevPos = transform.position;
		if( health > 0 ) {
			maxHealth = health;
		}
		s_health = health;
	}

	void Start() {
		PlayerTouchController ptc = PlayerTouchController.GetPTC();
		if( ptc != null ) {
			ptc.AddPressDelegate( OnPress );
			ptc.AddPanDelegate( OnPan );
			ptc.AddReleaseDelegate( OnRelease );
			ptc.AddFlickDelegate( OnFlick );
		}
	}

	void Update() {
		// Callers also write health directly (the tutorial sets it to 1).
		s_health = health;

		if( invulTimer > 0f ) {
			invulTimer -= Time.deltaTime;
		}

		prevPos = transform.position;

		if( resetTimer > 0f ) {
			UpdateReset();
		} else if( hasTarget && health > 0 ) {
			UpdateSteer();
		}
	}

	//------------------------------------------- MOVEMENT

	public void StartMove( ModuleFinishLine.TYPE type, bool fromRest ) {
		moveType = type;
		moving = true;
		route = null;
		resetTimer = 0f;
		// Otherwise the boat carries on towards the target it already had.
		if( fromRest ) {
			hasTarget = false;
			joyHeld = false;
		}
	}

	/// <summary>
	/// Follows the points in order, then stops at the last one.
	/// </summary>
	public void StartMove( Vector3[] newRoute ) {
		moveType = ModuleFinishLine.TYPE.ROUTE;
		moving = true;
		resetTimer = 0f;
		joyHeld = false;
		route = newRoute;
		routeIdx = -1;
		NextRoutePoint();
	}

	/// <summary>
	/// With instant set the boat is placed on the target. In JOYSTICK mode the target is the
	/// finger, read against where it went down. A zero target is PlayerTouchController's "no finger
	/// down" and gives no new target.
	/// </summary>
	public void MoveToTarget( Vector3 newTarget, bool instant ) {
		if( instant ) {
			Vector3 pos = ClampToScreen( newTarget );
			transform.position = prevPos = pos;
			hasTarget = false;
			return;
		}

		if( newTarget == Vector3.zero ) {
			return;
		}

		if( moveType == ModuleFinishLine.TYPE.JOYSTICK ) {
			if( !joyHeld ) {
				joyOrigin = newTarget;
				joyHeld = true;
			}
			joyStick = newTarget - joyOrigin;
			hasTarget = true;
			return;
		}

		SetTarget( newTarget );
	}

	public void StopMovement() {
		moving = false;
		hasTarget = false;
		joyHeld = false;
		route = null;
	}

	/// <summary>
	/// The finger stops steering, but the boat still settles on the target it was heading for.
	/// </summary>
	public void OnHoldPhase() {
		moving = false;
		joyHeld = false;
		route = null;
	}

	/// <summary>
	/// Stops the boat and brings it back to its start position over time seconds (at once for 0).
	/// With fullReset it is also restored fully: health and status.
	/// </summary>
	public void Reset( float time, bool fullReset ) {
		StopMovement();

		if( fullReset ) {
			ResetHealth();
			ResetStatus();
		}

		if( time <= 0f ) {
			resetTimer = 0f;
			Vector3 pos = startPos;
			pos.z = transform.position.z;
			transform.position = prevPos = pos;
			return;
		}

		resetFrom = transform.position;
		resetTimer = resetDuration = time;
	}

	/// <summary>
	/// Ends the temporary states: underwater and the invulnerability after a hit. The shield
	/// bubble's invulnerability stays; the bubble clears it itself.
	/// </summary>
	public void ResetStatus() {
		if( underwater ) {
			SetBoatUnderwater( false );
		}
		invulTimer = 0f;
	}

	protected void SetTarget( Vector3 newTarget ) {
		target = ClampToScreen( newTarget );
		hasTarget = true;
	}

	protected void NextRoutePoint() {
		routeIdx++;
		if( route == null || routeIdx >= route.Length ) {
			route = null;
			hasTarget = false;
			return;
		}
		SetTarget( route[ routeIdx ] );
	}

	protected void UpdateSteer() {
		Vector3 pos = transform.position;

		if( moveType == ModuleFinishLine.TYPE.JOYSTICK && joyHeld ) {
			target = ClampToScreen( pos + joyStick );
		}

		float dt = Time.deltaTime * GlobalSettings.moveTimescale;
		Vector3 diff = target - pos;
		diff.z = 0f;

		// A route is run at top speed; a target is eased into.
		float frac = route != null ? 1f : Mathf.Min( 1f, steerGain * dt );
		Vector3 step = new Vector3(
			Mathf.Clamp( diff.x * frac, -sideSpeed * dt, sideSpeed * dt ),
			Mathf.Clamp( diff.y * frac, -upSpeed * dt, upSpeed * dt ),
			0f );
		float maxStep = maxSpeed * dt;
		if( step.magnitude > maxStep ) {
			step = step.normalized * maxStep;
		}

		transform.position = pos + step;

		// Corners are cut within routeReachDist; the last point is reached exactly.
		if( route != null ) {
			float reach = routeIdx < route.Length - 1 ? routeReachDist : 0.01f;
			if( ( diff - step ).magnitude <= reach ) {
				NextRoutePoint();
			}
		}
	}

	protected void UpdateReset() {
		resetTimer -= Time.deltaTime;
		float frac = 1f - Mathf.Max( 0f, resetTimer ) / resetDuration;
		Vector3 pos = Vector3.Lerp( resetFrom, startPos, Mathf.SmoothStep( 0f, 1f, frac ) );
		pos.z = transform.position.z;
		transform.position = pos;
	}

	protected Vector3 ClampToScreen( Vector3 pos ) {
		float halfW = GlobalSettings.screenHalfWidth - edgeMargin;
		float halfH = GlobalSettings.screenHeight * 0.5f - edgeMargin;
		pos.x = Mathf.Clamp( pos.x, -halfW, halfW );
		pos.y = Mathf.Clamp( pos.y, -halfH, halfH );
		pos.z = transform.position.z;
		return pos;
	}

	//------------------------------------------- FINGER

	// The touch controller keeps these delegates after this boat is gone, hence the null checks.
	protected void OnPress() {
		if( this == null || !moving || health <= 0 ) {
			return;
		}

		if( moveType == ModuleFinishLine.TYPE.FOLLOW ) {
			SetTarget( PlayerTouchController.GetPressedPos() );
		} else if( moveType == ModuleFinishLine.TYPE.JOYSTICK ) {
			joyOrigin = PlayerTouchController.GetPressedPos();
			joyStick = Vector3.zero;
			joyHeld = true;
			hasTarget = true;
		}
	}

	protected void OnPan() {
		if( this == null || !moving || health <= 0 ) {
			return;
		}

		if( moveType == ModuleFinishLine.TYPE.FOLLOW ) {
			SetTarget( PlayerTouchController.GetPressedPos() );
		} else if( moveType == ModuleFinishLine.TYPE.JOYSTICK ) {
			MoveToTarget( PlayerTouchController.GetPressedPos(), false );
		}
	}

	protected void OnRelease() {
		if( this == null || !moving ) {
			return;
		}

		// Letting go of the stick stops the boat; in FOLLOW it still reaches the last finger point.
		if( moveType == ModuleFinishLine.TYPE.JOYSTICK ) {
			joyHeld = false;
			hasTarget = false;
		}
	}

	protected void OnFlick() {
		if( this == null || !moving || health <= 0 || moveType != ModuleFinishLine.TYPE.FLICK ) {
			return;
		}

		PlayerTouchController ptc = PlayerTouchController.GetPTC();
		if( ptc == null ) {
			return;
		}

		// The screen is GlobalSettings.screenHeight world units tall.
		Vector3 flick = ptc.FlickScreenDelta();
		flick *= GlobalSettings.screenHeight / Screen.height;
		SetTarget( transform.position + flick * flickScale );
	}

	//------------------------------------------- HEALTH

	public int GetHealth() {
		return health;
	}

	public void ResetHealth() {
		SetHealth( maxHealth );
	}

	/// <summary>
	/// A sunk boat gains nothing; it comes back only through ResetHealth or Reset.
	/// </summary>
	public void AddHealth( int amount ) {
		if( health <= 0 ) {
			return;
		}
		SetHealth( health + amount );
	}

	protected void SetHealth( int val ) {
		health = Mathf.Max( 0, val );
		s_health = health;
	}

	/// <summary>
	/// dmg -1 is the default damage. Returns whether the hit landed: it is refused while sunk or
	/// invulnerable. A hit loses the score multiplier and gives a short invulnerability; at 0
	/// health the boat stops, and the level controller or tutorial reads the health to end the run.
	/// </summary>
	public bool PingObstacle( int dmg ) {
		if( health <= 0 || IsInvul() ) {
			return false;
		}

		if( dmg < 0 ) {
			dmg = defaultDmg;
		}

		SetHealth( health - dmg );
		invulTimer = hitInvulTime;
		WinConController.ResetScoreMultiplier();

		if( explosionBad != null ) {
			Instantiate( explosionBad, transform.position, explosionBad.transform.rotation );
		}

		if( health <= 0 ) {
			StopMovement();
			resetTimer = 0f;
		}

		return true;
	}

	/// <summary>
	/// Called every frame while the boat touches a solid blocker: the boat is put back where it was
	/// before this frame's move and loses its target. A boat that did not move was run into, so it
	/// is carried down with the scrolling world.
	/// </summary>
	public void PingHardBlocker() {
		Vector3 pos = prevPos;
		if( transform.position == prevPos ) {
			pos.y -= GlobalSettings.bgScrollSpeed * Time.deltaTime * GlobalSettings.moveTimescale;
		}
		transform.position = prevPos = ClampToScreen( pos );
		hasTarget = false;
		if( moveType == ModuleFinishLine.TYPE.ROUTE ) {
			route = null;
		}
	}

	public void SetBoatInvul( bool val ) {
		shielded = val;
	}

	public bool IsInvul() {
		return shielded || invulTimer > 0f;
	}

	//------------------------------------------- UNDERWATER

	/// <summary>
	/// Lasts until ResetStatus. Every obstacle is told when the state changes.
	/// </summary>
	public void SetBoatUnderwater( bool val ) {
		if( underwater == val ) {
			return;
		}
		underwater = val;

		foreach( ObstacleController oc in ObstacleController.GetList() ) {
			if( oc != null ) {
				oc.OnToggleUnderwater( val );
			}
		}
	}

	public bool IsUnderwater() {
		return underwater;
	}

	//------------------------------------------- POINTS

	/// <summary>
	/// A multiplier above 0 scales the points (a points tunnel's bonus); 0 leaves them as they are.
	/// The score multiplier is applied once: here when the score has no buffer, otherwise when the
	/// buffer is applied. The flag, true only from SimplePickup, has no known meaning and is not
	/// used.
	/// </summary>
	public void PingPoints( int points, float multiplier = 0f, bool flag = false ) {
		if( multiplier > 0f ) {
			points = Mathf.CeilToInt( points * multiplier );
		}
		WinConController.PingScore( points, !WinConController.IsUseScoreBuffer(), false );
	}

	public void PingMultiplier( float amount ) {
		WinConController.IncreaseScoreMultiplier( amount );
	}
}

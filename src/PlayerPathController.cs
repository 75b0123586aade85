/*
 * Drives a trail-drawing path object through a small state machine. StartPath places it at the
 * touch point, or at a fixed start below, and enters PATHING, where it follows the touch until the
 * timer runs out. StopPath disables the collider and enters DOGLOW, which pulses the trail width
 * for 0.2 s before DONE. Movement goes through Rigidbody2D.MovePosition in FixedUpdate and is held
 * back while the sensor reports an obstacle or, with stopWhileDamaging, while the damager holds
 * enemies.
 */
using UnityEngine;

public class PlayerPathController : MonoBehaviour {
	public enum STATE { READY, PATHING, DONE, DOGLOW };
	public Vector3 targetMove;
	public PlayerPatherSensorController sensor;
	public PlayerDamagerController pdc;

	// how often the trail line breaks to properly resize
	// does something like the minimum width, because
	// it sometimes moves too fast for even
	// startWidth to be proper
	public const float WIDTH_UPDATE_TIME = 0.1f;
	public float recordTimer = 0.1f;
	protected float trailTime = 5;
	protected float startWidth = 0.2f;
	protected float maxWidth = 0.5f;

	public float speed = 20.0f;	// slow => 20
	public float minSpeed = 1.0f;

	// encapsulate stuffs
	protected STATE state = STATE.READY;
	protected float timer;
	protected float glowTime;
	protected bool trailResetFlag = false;

	// refs to components
	protected TrailRenderer trailRend;
	protected Collider2D collid;

	public bool lethalMode = true;
	public bool stopWhileDamaging = true;
	public bool stopOnTimer = true;

	public void SetSensorEnabled( bool val ) {
		if( sensor == null ) {
			return;
		}
		sensor.gameObject.SetActive( val );
	}

	public void StartPath( float time ) {
		// Reset runs first so the trail is cleared and the damager list emptied before the new
		// path begins.
		Reset();
		Vector3 pos;
		if( PlayerTouchController.GetIsTouching() ) {
			pos = targetMove  = CalcTargetMove( 
					PlayerTouchController.GetTapScreenPos() );
			transform.position = pos;
		} else {
			pos = targetMove  = new Vector3( 0, -7, 0 );
			transform.position = pos;
		}
		state = STATE.PATHING;
		if( collid != null ) {
			collid.enabled = true;
		}
		timer = time;
	}

	public void StopPath() {
		if( collid != null ) {
			collid.enabled = false;
		}
		targetMove = transform.position;
		// An infinite trail time keeps the drawn trail from fading during the glow.
		trailRend.time = float.PositiveInfinity;
		DoGlow();
	}

	public void DoGlow() {
		// Only the first stop counts; later calls leave the glow timer alone.
		if( state == STATE.DOGLOW || state == STATE.DONE ) {
			return;
		}
		state = STATE.DOGLOW;
		timer = glowTime = 0.2f;
	}

	public void Reset() {
		if( collid != null ) {
			collid.enabled = false;
		}
		ResetTrail();
		Vector3 pos = Vector2.zero;
		transform.position = pos;
		targetMove = pos;
		if( pdc != null ) {
			pdc.ClearList();
		}
	}

	/// <summary>
	/// Works in two steps: the first call sets the trail time to -1 and schedules itself
	/// WIDTH_UPDATE_TIME later, and the second call restores the saved trailTime.
	/// </summary>
	protected void ResetTrail() {
		if( !trailResetFlag ) {
			trailResetFlag = true;
			trailRend.time = -1;
			Invoke( "ResetTrail", WIDTH_UPDATE_TIME );
		} else {
			trailResetFlag = false;
			trailRend.time = trailTime;
			CancelInvoke( "ResetTrail" );
		}
	}

	// Use this for initialization
	void Awake () {
		trailRend = GetComponent< TrailRenderer >();
		targetMove = transform.position;
		collid = GetComponent< Collider2D >();
		startWidth = trailRend.startWidth;
		maxWidth = startWidth * 2;
		trailTime = trailRend.time;
	}

	// Use this for initialization
	void Start () {
		Vector3 pos
			= targetMove
			= PlayerController.GetPlayerPos();
		transform.position = pos;
	}
	
	// Update is called once per frame
	void Update () {
		if( state == STATE.PATHING ) {
			Vector2 screenTargetMoves = PlayerTouchController
				.GetTapScreenPos();
			// A zero screen position means no touch, so the last target is kept.
			if( screenTargetMoves != Vector2.zero ) {
				targetMove = CalcTargetMove( screenTargetMoves );
			}
			// bound by time
			timer -= Time.deltaTime;
			if( stopOnTimer && timer <= 0 ) {
				StopPath();
			}
		} else if( state == STATE.DOGLOW ) {
			timer -= Time.deltaTime;
			if( timer <= 0 ) {
				state = STATE.DONE;
				timer = 0;
			}
			// The width follows half a sine wave over the glow; with startWidth 0.2 and maxWidth
			// 0.4, the width is 0.4 at timer 0.1 of 0.2 and 0.2 at the end.
			float newWidth = startWidth + (maxWidth - startWidth) * Mathf.Sin( timer / glowTime * Mathf.PI );
			trailRend.endWidth = trailRend.startWidth = newWidth;
			targetMove = transform.position;
		} else {
			// In READY and DONE the object snaps straight to targetMove, bypassing the rigidbody.
			transform.position = targetMove;
		}
	}

	void FixedUpdate() {
		if( sensor != null ) {
			// The sensor is moved ahead of the object in the travel direction before its obstacle
			// state is read.
			sensor.SetDir( targetMove - transform.position );
			if( !sensor.HasObstacle() && (
						!stopWhileDamaging
						|| pdc == null
						|| !pdc.HasEnemyInHitbox()
						) ) {
				UpdateMovement();
			}
		} else {
			UpdateMovement();
		}
	}

	// get world position from screen position
	protected UnityEngine.Vector3 CalcTargetMove( Vector2 screenPos ) {
        Vector3 worldPos = UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(screenPos.x, screenPos.y, Camera.main.nearClipPlane));
        worldPos.z = transform.position.z;
		return worldPos;
	}

	protected void UpdateMovement() {
		if( transform.position == targetMove ) {
			return;
		}
		GetComponent<Rigidbody2D>().MovePosition( targetMove );
	}

	protected void OnTriggerEnter2D( Collider2D other ) {
		if( !lethalMode || other.tag != "Enemy") {
			return;
		}
		EnemyController ec = other.GetComponent< EnemyController >();
		if( ec == null ) {
			return;
		} else {
			ec.Damage( 9999 );
		}
		if( GlobalSettings.vibrate != 0 ) {
			Handheld.Vibrate();
		}
	}
}

/*
 * Drives one collectible orb through a small state machine: the current per-frame routine is held
 * in updateDelegate, Update calls it, and each routine writes its own STATE into currState on its
 * first run, so currState trails the routine by one frame. The spawner releases an orb with
 * SpawnMe, which grows it from zero back to its recorded scale. A trigger touch by the
 * Player-tagged object scores the orb, which then trails the player and hides. ShipMe launches it
 * toward the ship until a Ship-tagged trigger ends it, and CullReady fades an uncollected orb out.
 * OnDestroy reports back to OrbSpawnerController so its list drops the orb.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrbController : MonoBehaviour {
	/// <summary>
	/// STATE values are written only by the Update* routines; SPAWNING is 0, so a freshly created
	/// orb that has not been released yet already reads SPAWNING.
	/// </summary>
	public enum STATE
	{
		SPAWNING = 0,
		READY,
		ABSORBING,
		HIDING,
		DESPAWNING,
		SHIPPING
	}

	public STATE currState;
	public float spawnLerpSpeed = 2f;
	public float despawnSpeed = 1.5f;
	public float lerpPosSpeed = 9f;
	/// <summary>
	/// minSizeLerp and minPosLerp are the smallest change per second in scale and position; Lerp
	/// alone only approaches its target, so these floors let the exact-equality and threshold
	/// checks finish.
	/// </summary>
	private float minSizeLerp = 0.1f;
	private float minPosLerp = 0.1f;

	public float startSpeed = 4f;
	public float acceleration = 0.2f;
	public float velDecay = 0.5f;
	public float maxSpeed = 5f;
	public float velXScale = 0.5f;
	public float velYScale = 1f;

	public bool fadeWhenCollected = true;
	public bool scaleOnSpawn = true;

	public Sprite absorbSprite;
	public GameObject pointMe;
	/// <summary>
	/// Pointer instance made in Start, faded out once absorbing begins and destroyed together with
	/// the orb.
	/// </summary>
	protected GameObject pointMeGO;

	private delegate void UpdateDelegate();
	private UpdateDelegate updateDelegate;

	private Vector3 fullLocalScale;
	private OrbAbsorber player;
	public SpriteRenderer spriteRenderer;
	public Animator anim;
	private GameObject ship;

	private Vector3 velocity;
	public Collider2D boxCollider2d;

	public GameObject collectedFx;
	public int points = 1;

	protected float scaleCounter;
	protected bool collected;
	protected Vector3 followOffset;

	protected float halfScreenHeight = 2.84f;

	/// <summary>
	/// Static, so it switches the pointer on or off for every orb whose Start runs afterwards.
	/// </summary>
	public static bool spawnPointMe = true;


	public SpriteRenderer GetSR()
	{
		return spriteRenderer;
	}

	public bool CanShip()
	{
		// Only orbs that have reached the player (absorbing or hiding) may be shipped; StartShip
		// uses this to pick them.
		if ( currState == STATE.ABSORBING || currState == STATE.HIDING )
			return true;
		return false;
	}

	public void CullReady(bool force = false)
	{
		// With force, even absorbing or shipping orbs are switched to fading out.
		if ( force || (currState == STATE.READY || currState == STATE.SPAWNING) )
		{
			updateDelegate = UpdateDespawning;
			if ( anim != null )
				anim.SetTrigger( "Fade" );
		}
	}
	public void ShipMe()
	{
		// Only the routine switch depends on the state; the launch velocity and the Collect
		// trigger below are set either way.
		if ( currState == STATE.ABSORBING || currState == STATE.HIDING )
			updateDelegate = UpdateShipping;
		
		// The random fraction maps onto 0.15π to 0.85π, an upward arc: 0.5 gives π/2, so with
		// startSpeed 4 the velocity is (0, 4); 0 gives 0.15π, about (1.78, 1.82) with velXScale
		// 0.5.
		float angle = Random.Range( 0f, 1f );
		angle = angle * (0.7f*Mathf.PI) + 0.15f*Mathf.PI;
		velocity.x = Mathf.Cos( angle ) * startSpeed * velXScale;
		velocity.y = Mathf.Sin( angle ) * startSpeed * velYScale;
		velocity.z = 0f;

		if ( anim != null )
			anim.SetTrigger( "Collect" );
	}
	public void SpawnMe()
	{
		// An orb touched before its release still reads SPAWNING for a frame; it stays collected.
		if ( currState != STATE.SPAWNING || collected )
		{
			return;
		}
		updateDelegate = UpdateSpawning;
	}


	protected void OnTriggerEnter2D(Collider2D coll)
	{
		TryCollide( coll );
	}
	protected void OnTriggerStay2D(Collider2D coll)
	{
		TryCollide( coll );
	}

	protected void TryCollide(Collider2D other)
	{
		switch ( currState )
		{
		case ( STATE.SPAWNING ):
		case ( STATE.READY ):
		{
			if ( other.tag != "Player" )
				return;
			
			updateDelegate = UpdateAbsorbing;

			if ( anim != null )
				anim.SetTrigger( "Absorb" );
			// Makes the spawner's UpdateCheckAdd test, two frames later, whether any uncollected
			// orb is left.
			OrbSpawnerController.checkAdd = 2;
			
			// OnTriggerStay2D keeps calling this while the player overlaps, and currState stays
			// READY until the next Update, so collected limits the points and effects to one time.
			if ( !collected )
			{
				collected = true;
				SailRepairController.PingCollect( points );
				SailRepairController_old.PingCollect( points );

				WinConController.PingScore( points, true, false );

				if ( boxCollider2d != null )
					boxCollider2d.isTrigger = true;

				// Draws this orb one step above its previous sorting order.
				if ( spriteRenderer != null )
					spriteRenderer.sortingOrder++;

				DoCollectedFx();
			}
			break;
		}
		case ( STATE.SHIPPING ):
		{
			// A killed orb stays until the end of the frame, and a second physics step may touch
			// the ship again; it counts once.
			if ( other.tag != "Ship" || updateDelegate == null )
				return;
			
			SailRepairController.PingCollectDisp( points );
			SailRepairController_old.PingCollectDisp( points );
			WinConController.PingScoreDisp( points );

			KillMe();

			break;
		}
		default:
		{
			return;
		}
		}
	}

	void OnDestroy()
	{
		// Keeps the spawner's list free of destroyed orbs.
		OrbSpawnerController.OnOrbDie( this );

		if ( pointMeGO != null )
			Destroy( pointMeGO );
	}

	protected void Awake()
	{
		// The scale set on the prefab or in the scene is the size spawning grows back to and
		// shipping restores.
		fullLocalScale = transform.localScale;
		if ( scaleOnSpawn )
			transform.localScale = Vector3.zero;
	}

	void Start () {
		player = OrbAbsorber.playerController;

		if ( spriteRenderer == null )
			spriteRenderer = GetComponent<SpriteRenderer>();
		if ( spriteRenderer == null )
			spriteRenderer = GetComponentInChildren<SpriteRenderer>();

		if ( anim == null )
			anim = GetComponent<Animator>();
		if ( anim == null )
			anim = GetComponentInChildren<Animator>();

		// A small random offset so absorbed orbs do not stack on one point near the player: x
		// within ±0.3, y within ±0.1.
		followOffset = new Vector3( Random.Range( -0.3f, 0.3f ),
		                            Random.Range( -0.1f, 0.1f ), 0f );

		DoUpdateZPos();

		if ( spawnPointMe && pointMe != null )
		{
			pointMeGO = (GameObject)Instantiate( pointMe, transform.position, Quaternion.identity );
		}
	}
	
	void Update () {
		if ( updateDelegate != null )
			updateDelegate();

		if ( (currState == STATE.SPAWNING || currState == STATE.READY) )
		{
			// Orbs not yet collected that drift more than 5.2 units from x = 0 are moved to a
			// fresh random spawn position.
			if ( Mathf.Abs( transform.position.x ) > 5.2f )
				transform.position = OrbSpawnerController.GetRandomStartPos();
		}
	}

	protected void DoUpdateZPos()
	{
		Vector3 pos = transform.position;
		
		// Depth follows height: y = 2 gives z = -1.4 and y = -2 gives z = -2.6, so higher orbs get
		// a larger z.
		pos.z = pos.y * 0.3f - 2f;
		
		transform.position = pos;
	}

	protected void UpdateSpawning()
	{
		if ( currState != STATE.SPAWNING )
		{
			currState = STATE.SPAWNING;
		}

		Vector3 oldScale = transform.localScale;
		transform.localScale = Vector3.Lerp( transform.localScale, fullLocalScale, spawnLerpSpeed * Time.deltaTime );
		// Only the x component is checked; when Lerp's step falls below minSizeLerp per second,
		// MoveTowards adds a fixed step so the scale reaches fullLocalScale exactly and the
		// equality below can pass.
		if ( (transform.localScale.x - oldScale.x) < minSizeLerp * Time.deltaTime )
		{
			transform.localScale = Vector3.MoveTowards( transform.localScale, fullLocalScale, minSizeLerp * Time.deltaTime );
		}
		if ( transform.localScale == fullLocalScale )
		{
			updateDelegate = UpdateReady;
		}
	}

	protected void UpdateReady()
	{
		if ( currState != STATE.READY )
		{
			currState = STATE.READY;
		}
	}

	protected void UpdateAbsorbing()
	{
		if ( currState != STATE.ABSORBING )
		{
			currState = STATE.ABSORBING;
			// scaleCounter starts at the current x scale and serves as a countdown; it is not
			// written back to the scale here.
			scaleCounter = transform.localScale.x;

			if ( GetComponent<WaterBGSegment>() != null )
				GetComponent<WaterBGSegment>().enabled = false;

			if ( pointMeGO != null && pointMeGO.GetComponentInChildren<FadeMeInOut>() != null )
			{
				pointMeGO.GetComponentInChildren<FadeMeInOut>().FadeOut( 0.5f );
			}
		}

		Vector3 oldPos = transform.position;
		Vector3 endPos = player.transform.position + followOffset;
		endPos.z = transform.position.z;
		transform.position = Vector3.Lerp( transform.position, endPos, lerpPosSpeed * Time.deltaTime );
		if ( (transform.position - oldPos).magnitude < minPosLerp * Time.deltaTime )
		{
			transform.position = Vector3.MoveTowards( transform.position, endPos, minPosLerp * Time.deltaTime );
		}
		float oldScale = scaleCounter;
		// With scale 1, spawnLerpSpeed 2 and 60 frames per second, each frame keeps about 0.967 of
		// the value, so it drops below 0.3 after about 36 frames, roughly 0.6 seconds.
		scaleCounter = Mathf.Lerp( oldScale, 0f, spawnLerpSpeed * Time.deltaTime );
		if ( (oldScale - scaleCounter) < minSizeLerp * Time.deltaTime )
		{
			scaleCounter = Mathf.MoveTowards( scaleCounter, 0f, minSizeLerp * Time.deltaTime );
		}
		if ( scaleCounter < 0.3f )
		{
			updateDelegate = UpdateHiding;

			if ( fadeWhenCollected )
				transform.localScale = Vector3.zero;
		}
		DoUpdateZPos();
	}

	protected void UpdateHiding()
	{
		if ( currState != STATE.HIDING )
		{
			currState = STATE.HIDING;
		}

		// Hiding orbs sit exactly on the player's position plus their offset, with z recomputed
		// from height.
		Vector3 endPos = player.transform.position + followOffset;
		endPos.z = transform.position.z;
		transform.position = endPos;

		DoUpdateZPos();
	}

	protected void UpdateDespawning()
	{
		if ( currState != STATE.DESPAWNING )
		{
			currState = STATE.DESPAWNING;
		}
		// Grows toward 1.5 times full size while alpha falls by despawnSpeed per second; from
		// alpha 1 at speed 1.5 that takes about 0.67 seconds. The RGB is reset to white each
		// frame.
		if ( scaleOnSpawn )
			transform.localScale = Vector3.Lerp( transform.localScale, fullLocalScale * 1.5f, spawnLerpSpeed * Time.deltaTime );

		Color newColor = new Color( 1f, 1f, 1f, spriteRenderer.color.a - despawnSpeed * Time.deltaTime );

		spriteRenderer.color = newColor;
		if ( newColor.a <= 0f )
		{
			newColor.a = 0f;
			spriteRenderer.color = newColor;
			KillMe();
		}
	}

	protected void UpdateShipping()
	{
		if ( currState != STATE.SHIPPING )
		{
			currState = STATE.SHIPPING;
			
			// The ship and full scale are set once on entry; the scale is restored because
			// absorbing may have set it to zero.
			ship = OrbSpawnerController.GetShip();
			transform.localScale = fullLocalScale;
		}
		
		transform.position += velocity * Time.deltaTime;
		// Decay is scaled per second, but the pull toward the ship is added in full every frame,
		// and the result is then capped at maxSpeed.
		velocity -= velocity * velDecay * Time.deltaTime;
		velocity += ( ship.transform.position - transform.position ).normalized * acceleration;
		if ( velocity.magnitude > maxSpeed )
			velocity = velocity.normalized * maxSpeed;
		
		// Arrived?
		if ( transform.position == ship.transform.position )
		{
			KillMe();
		}
	}

	protected void KillMe()
	{
		// Clearing the delegate stops further routines and makes TryCollide's shipping case ignore
		// touches until Destroy takes effect at the end of the frame.
		updateDelegate = null;
		
		transform.parent = null;
		Destroy( gameObject );
	}

	protected void DoCollectedFx()
	{
		if ( collectedFx == null )
			return;

		// The effect shows the point count in its first child Text, if any, and is handed to
		// UIController to be placed under the UI.
		GameObject go = (GameObject)Instantiate( collectedFx, transform.position, Quaternion.identity );
		Text text = go.GetComponentInChildren<Text>();
		if ( text != null )
		{
			text.text = "" + points;
		}
		UIController.PutAsChild( go );
	}
}

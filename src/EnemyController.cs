/*
 * Base behaviour for enemies that head toward the world origin, either along Seeker path waypoints
 * or straight. It tracks all live enemies in one static list and enemies killed but not yet
 * removed in a second. FixedUpdate runs a delegate chain of behaviour, movement and sprite
 * flashing, while Update handles vibration, an optional extra delegate and depth from height.
 * Damage either destroys the enemy at once or, when waitForDespawn was set at Awake, leaves a blue
 * or swapped-sprite corpse that DespawnDeadEnemy later removes one at a time. DelayedDamage only
 * tags the enemy, and DoDelayedDmgEffectsAll applies the death afterward.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
	/// <summary>
	/// Enemies tagged or set dead but not yet destroyed, oldest first; entries leave through
	/// DespawnDeadEnemy or OnDestroy.
	/// </summary>
	private static System.Collections.Generic.List<EnemyController> deadEnemies;
	
	public static bool s_waitForDespawn;
	public static bool s_quickLaserMode;
	
	public bool rotateWhenMove=true;
	public int damage=10;
	public bool usePathfinding=true;
	public float rotRate=60f;
	
	public bool homing;
	public float homingUpdateRate=0.5f;
	
	public bool spawnDeadExplosionOnHit=true;
	
	public bool dieOnObstacle;
	
	public Sprite flashSprite;
	public Sprite setDeadSprite;
	
	public GameObject setDeadFx;
	public GameObject explosion, explosionHit;

	public float life=1f;
	protected float speedScale=1f;
	protected float speed=1f;
	protected Sprite oriSprite;
	public bool initMovement=true;
	
	protected Vector3 direction;

	public SpriteRenderer spriteRenderer;
	
	protected bool flashMe;
	protected float flashTimer;
	
	protected float homingTimer;
	
	protected Vector3 target;
	protected Vector3 targetShort;
	
	protected Seeker seeker;
	protected Pathfinding.Path seekerPath;
	protected int pathIdx;
	protected float seekerPathDist=0.5f;
	
	protected float vibrateTimer;
	
	protected bool vibrate;
	protected bool isDead;
	
	protected bool markForDeath;
	protected bool waitForDespawn=false;
	protected bool spawnExplosionOnDead=true;
	
	protected EnemyMovementController emc;
	
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected GlobalSettings.DelegateVoid updateDelegateOther;
	
	/// <summary>
	/// Every enemy that has run Awake and has not yet been destroyed.
	/// </summary>
	private static System.Collections.Generic.List<EnemyController> enemyList=null;
	
	/// <summary>
	/// Forwards the state to each live enemy's OnState, which does nothing in this class.
	/// </summary>
	public static void S_OnState( BreathController.GameStates state )
	{
		if ( enemyList == null )
			return;
		foreach ( EnemyController enemy in enemyList )
			enemy.OnState(state);
	}
	
	public static int GetEnemyNum()
	{
		if ( enemyList == null )
			return 0;
		return enemyList.Count;
	}
	
	public static EnemyController[] GetDeadEnemies()
	{
		if ( deadEnemies == null )
			return null;
		// A new array, unaffected by later changes to the list.
		return deadEnemies.ToArray();
	}
	
	public static void KillAll()
	{
		if ( enemyList == null )
			return;
		
		// Die only schedules destruction, so the removal from enemyList in OnDestroy happens after
		// this loop.
		foreach ( EnemyController enemy in enemyList )
		{
			enemy.Die();
		}
	}
	
	public static void DoDelayedDmgEffectsAll()
	{
		if ( enemyList == null )
			return;
		foreach ( EnemyController enemy in enemyList )
		{
			enemy.DoDelayedDamageEffects();
		}
	}
	
	public static bool DespawnDeadEnemy()
	{
		if ( deadEnemies == null || deadEnemies.Count == 0 )
			return false;
		
		EnemyController enemy = deadEnemies[0];
		enemy.Die();
		
		// Removed now because OnDestroy runs later, and the next call must find the next corpse.
		if ( deadEnemies.Contains(enemy) )
			deadEnemies.Remove(enemy);
		
		return true;
	}
	
	public static int GetDeadEnemiesNum()
	{
		if ( deadEnemies == null )
			return 0;
		
		return deadEnemies.Count;
	}
	
	public static bool IsEnemyCleared()
	{
		if ( enemyList == null )
			return true;
		
		return enemyList.Count == 0;
	}
	
	public virtual void OnState( BreathController.GameStates state )
	{
		
	}
	
	public bool GetIsDead()
	{
		// Also true for enemies tagged by DelayedDamage, whose isDead stays false.
		return isDead || life <= 0f;
	}
	
	public void SetOriSprite( Sprite spr )
	{
		oriSprite = spr;
	}
	
	public void Tag()
	{
		markForDeath = true;
		if ( deadEnemies == null )
			deadEnemies = new System.Collections.Generic.List<EnemyController>();
		
		if ( !deadEnemies.Contains(this) )
			deadEnemies.Add(this);
		
		// Colliders go off at once, so a tagged enemy no longer takes part in collisions while it
		// waits.
		if ( GetComponent<Collider>() != null )
			GetComponent<Collider>().enabled = false;
		
		if ( GetComponent<Collider2D>() != null )
			GetComponent<Collider2D>().enabled = false;
	}
	
	public void Vibrate( bool val )
	{
		if ( vibrate == val )
			return;
		vibrate = val;
		
		if ( vibrate )
		{
			// Zero makes the first jitter happen on the next frame.
			vibrateTimer = 0f;
		}else if ( spriteRenderer != null )
		{
			spriteRenderer.transform.localPosition = Vector3.zero;
		}
	}
	
	public float GetLife(){		return life;}
	
	public void SetFlashMe(bool val ){ flashMe = val; }
	
	public virtual void SetDead()
	{
		if ( isDead )
			return;
		
		life = 0f;
		isDead = true;
		
		updateDelegate = null;
		

		if ( GetComponent<Collider>() != null )
			GetComponent<Collider>().enabled = false;
		
		if ( GetComponent<Collider2D>() != null )
			GetComponent<Collider2D>().enabled = false;
		
		if ( deadEnemies == null )
			deadEnemies = new System.Collections.Generic.List<EnemyController>();
		
		if ( !deadEnemies.Contains(this) )
			deadEnemies.Add(this);
		
		
		if ( spriteRenderer != null )
		{
			if ( setDeadSprite != null )
			{
				spriteRenderer.sprite = setDeadSprite;
			}else
			{
				// Without a dead sprite the corpse is tinted blue, keeping its current
				// transparency.
				Color c = Color.blue;
				c.a  = spriteRenderer.color.a;
				
				spriteRenderer.color = c;
			}
		}
		
		if ( setDeadFx != null )
			Instantiate(setDeadFx, transform.position, Quaternion.identity);
	}
	
	public virtual void DelayedDamage( float val )
	{
		if ( life <= 0f )
			return;
		life -= val;
		
		if ( life <= 0f )
		{
			Tag();
		}
		
		Debug.Log("DD DAMAGE");
	}
	
	public virtual void Damage( float val )
	{
		// Only the hit that takes life to zero or below triggers death; later hits return here.
		if ( life <= 0f )
			return;
		life -= val;
		
		if ( life <= 0f )
		{
			// waitForDespawn is copied from s_waitForDespawn in Awake, so changing the static
			// later affects only enemies created afterward.
			if ( !waitForDespawn )
			{
				Die();
			}else
			{
				SetDead();
			}
		}
	}
	
	public void DoDelayedDamageEffects()
	{
		if ( life <= 0f )
		{
			if ( !waitForDespawn )
				Die();
			
			else
				SetDead();
		}
	}
	
	
	public void Die()
	{
		if ( spawnExplosionOnDead )
			SpawnExplosion(transform.position);
		
		transform.parent = null;
		Destroy(gameObject);
	}
	
	public virtual void Init()
	{
		Init( 0.01f, 1f, Vector3.zero, null, null ); 
	}
	
	
	public virtual void Init( float life
					, float speed
	                , Vector3 dir
	                , GameObject lifebar
                	, GameObject targetMove=null)
	{
		this.life = life;
		
		this.speed = speed;
		
		float h = 1f/speed;
		
		target = targetShort = Vector3.zero;
		
		// The movement target is fixed at the origin; the starting heading points there from the
		// current position, while the sprite's rotation comes from dir instead.
		direction = (target - transform.position).normalized;
		if ( rotateWhenMove )
		{
			Vector3 tempRot = transform.eulerAngles;
			tempRot.z = (180f/Mathf.PI)*Mathf.Atan2(dir.y, dir.x);
			transform.eulerAngles = tempRot;
		}
		
		emc = GetComponent<EnemyMovementController>();
		if ( initMovement && emc != null )
		{
			if ( targetMove == null )
			{
				emc.Init( target, -1 );
			}else
			{
				emc.Init(targetMove);
			}
				
		}
	}
	
	public void SetSpeedScale(float val)
	{
		speedScale = val;
	}
	
	void OnDestroy()
	{
		if ( enemyList.Contains( this ) )
			enemyList.Remove(this);
		
		if ( deadEnemies != null && deadEnemies.Contains( this ) )
				deadEnemies.Remove(this);
	}
	
	void Awake()
	{
		if ( enemyList == null )
			enemyList = new System.Collections.Generic.List<EnemyController>();
		
		enemyList.Add(this);
		
		spriteRenderer = GetComponent<SpriteRenderer>();
		if ( spriteRenderer == null )
			spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		
		oriSprite = spriteRenderer.sprite;
		
		// Replaces any inspector value of damage.
		damage = GlobalSettings.enemyDmg;
		
		
		seeker = GetComponent<Seeker>();
		// Multicast order: behaviour hook, then movement, then flashing, on each physics step.
		updateDelegate = UpdateBehaviour;
		updateDelegate += UpdateMovement;
		updateDelegate += UpdateFlash;
		
		waitForDespawn = s_waitForDespawn;
	}
	
	// Use this for initialization
	void Start ()
	{
		targetShort = target = Vector3.zero;
		
		if ( seeker != null )
			seeker.StartPath( transform.position, target, SeekerCallback);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( vibrate)
		{
			vibrateTimer -= Time.deltaTime;
			if ( vibrateTimer <= 0f )
			{
				// Jitter of up to 0.05 units on each axis, renewed every 0.01 s.
				vibrateTimer += 0.01f;
				
				Vector3 vibratePos = Vector3.zero;
				
				vibratePos.x += Random.Range(-0.05f,0.05f);
				vibratePos.y += Random.Range(-0.05f,0.05f);
				
				spriteRenderer.transform.localPosition = vibratePos;
			}
		}
		
		if ( updateDelegateOther != null )
			updateDelegateOther();
		DoUpdateZPos();
	}
	
	void FixedUpdate()
	{
		if ( updateDelegate != null )
			updateDelegate();
	}
	
	protected virtual void SeekerCallback( Pathfinding.Path p )
	{
		seekerPath = p;
		pathIdx = 0;
	}
	
	protected virtual void UpdateMovement()
	{
		DoMovement();
	}
	
	protected virtual void DoMovement(bool ignoreHold=false)
	{
		// With enemyHold on, an enemy within 2 units of the player stands still; callers passing
		// true skip this.
		if ( !ignoreHold && GlobalSettings.enemyHold )
			if ( Vector3.Distance( transform.position, PlayerController.GetPlayerPos() ) < 2f )
				return;
		
		if ( homing )
			UpdateHoming();
		
		if ( usePathfinding && seekerPath != null && pathIdx < seekerPath.vectorPath.Count )
		{
			targetShort = seekerPath.vectorPath[pathIdx];
			
			// Moves on to the next waypoint once within 0.5 units, so targetShort walks along the
			// path.
			if ( Vector3.Distance( transform.position, seekerPath.vectorPath[pathIdx]) < seekerPathDist )
				pathIdx++;
		}
		
		if ( usePathfinding || homing )
		{
			Vector3 rot = transform.eulerAngles;
			Vector3 dirChange = (targetShort - transform.position).normalized;
			
			// Turns at most rotRate degrees per second of scaled time, about 1.2 degrees per call
			// at 60 and a 0.02 s step; the large magnitude limit leaves the length free, hence the
			// normalize.
			direction = Vector3.RotateTowards( direction, dirChange.normalized, rotRate*Mathf.Deg2Rad*Time.deltaTime*GlobalSettings.moveTimescale, 999f);
			direction = direction.normalized;
			
			rot.z = Mathf.Atan2( direction.y, direction.x)*(180f/Mathf.PI);
			if ( rotateWhenMove )
				transform.eulerAngles = rot;
		}
		
		// Runs even when nothing steers, so the enemy keeps the heading set in Init.
		transform.position	+= direction*speed*speedScale*Time.deltaTime*GlobalSettings.moveTimescale;
	}
	
	protected virtual void UpdateBehaviour()
	{
		
	}
	
	protected void UpdateFlash()
	{
		if ( !flashMe )
		{
			if ( spriteRenderer.sprite != oriSprite )
				spriteRenderer.sprite = oriSprite;
			// Reset so the next flash starts on its first frame.
			flashTimer = 0f;
			return;
		}
		
		flashTimer -= Time.deltaTime;
		
		if ( flashTimer <= 0f )
		{
			// While flashing, the flash sprite shows for 0.1 s and the original for 0.2 s, a 0.3 s
			// cycle.
			if ( spriteRenderer.sprite == oriSprite )
			{
				spriteRenderer.sprite = flashSprite;
				flashTimer = 0.1f;
			}else
			{
				spriteRenderer.sprite = oriSprite;
				flashTimer = 0.2f;
			}
		}
	}
	
	protected virtual void OnTriggerEnter2D( Collider2D other )
	{
		if ( other.tag != "Player" || GetIsDead() )
			return;
		
		PlayerController.PingDamage(damage);
		// With spawnDeadExplosionOnHit false, Die skips its explosion and only the hit explosion
		// at the midpoint remains.
		spawnExplosionOnDead = spawnDeadExplosionOnHit && spawnExplosionOnDead;
		
		SpawnExplosionHit( (transform.position + other.transform.position)*0.5f );
		Die();
	}
	

	
	protected virtual void UpdateHoming( bool pathFind=true )
	{
		homingTimer -= (Time.deltaTime*GlobalSettings.moveTimescale);
			
			if ( homingTimer > 0f )
				return;
			
			// With the default 0.5, a new path to the origin is requested twice per second of
			// scaled time.
			homingTimer = homingUpdateRate;
			
			float h = 1f/speed;
			
			targetShort = target = Vector3.zero;
			
			
			if ( pathFind && seeker != null )
				seeker.StartPath( transform.position, target, SeekerCallback);
	}
	
	protected virtual void SpawnExplosion( Vector3 pos )
	{
		if ( explosion == null )
			EnemySpawnerController.SpawnExplosion( pos );
		else
		{
			Instantiate( explosion, pos, transform.rotation );
		}
	}

	protected virtual void SpawnExplosionHit( Vector3 pos )
	{
		if ( explosionHit == null )
			EnemySpawnerController.SpawnExplosion( pos );
		else
		{
			Instantiate( explosionHit, pos, Quaternion.identity );
		}
	}
	
	protected void DoUpdateZPos()
	{
		Vector3 pos = transform.position;
		// Depth follows height: y 10 gives z 1 and y 0 gives z -2.
		pos.z = pos.y*0.3f -2;
		transform.position = pos;
	}
}

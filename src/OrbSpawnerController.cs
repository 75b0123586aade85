/*
 * Creates, releases, ships and culls the orbs of one round through a single static instance set in
 * Awake; the static helpers forward to it, or answer with defaults when none exists. StartSpawn
 * instantiates orbs into spawningOrbs, at fixed first-spawn markers the first time and otherwise
 * at random points in spawn boxes weighted by box area; UpdateSpawning then calls SpawnMe on them
 * one interval apart. Once all are released, UpdateCheckAdd waits for an orb's touch to set
 * checkAdd and spawns extra orbs when none is left uncollected. StartShip and UpdateShipping
 * launch collected orbs toward the ship one by one, and KillOrbs fades the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrbSpawnerController : MonoBehaviour {
	[System.Serializable]
	public class PickUpChances
	{
		public GameObject prefab;
		public int weight; // Chance = weight / totalWeight
	}
	/// <summary>
	/// Shared countdown: an orb touched by the player sets it to 2, and UpdateCheckAdd acts on the
	/// frame it reaches 0.
	/// </summary>
	public static int checkAdd;

	delegate void UpdateDelegate();

	public int orbNum = 30;
	public PickUpChances[] orbPrefabs;
	/// <summary>
	/// Every orb of the current round, in release order; destroyed orbs remove themselves through
	/// OnOrbDie.
	/// </summary>
	public List<OrbController> spawningOrbs;
	public List<OrbController> shippingOrbs;
	public bool spawnAdds = true;
	public GameObject[] firstSpawns;

	public GameObject targetShip;
	public bool killWhenSpawn = true;
	protected int totalOrbWeight;

	/// <summary>
	/// spawnTime is the time left in a release or ship phase, spawnInterval the gap between
	/// releases, and spawnTimer the countdown to the next one.
	/// </summary>
	private float spawnInterval;
	private float spawnTime;
	private float spawnTimer;
	public BoxCollider2D[] spawnAreas;
	private float[] spawnChances;
	private int spawnIdx;
	private int shipIdx;
	private UpdateDelegate updateDelegate;
	public float spawnTimeBuffer = 0.3f;
	public float shipTimeBuffer = 1f;
	protected bool firstSpawn = true;
	
	/// <summary>
	/// Set in Awake; the last spawner to wake is the one every static helper uses.
	/// </summary>
	private static OrbSpawnerController orbSpawnerController = null;
	public static GameObject GetShip()
	{
		// Falls back to SailRepairController's ship when there is no spawner or no target set.
		if ( orbSpawnerController == null || orbSpawnerController.targetShip == null )
		{
			return SailRepairController.GetShip();
		}
		else
		{
			return orbSpawnerController.targetShip;
		}
	}

	public static void ReOrderLogs()
	{
		if ( orbSpawnerController == null )
			return;
		
		// Sorts by height, highest first, with orbs lacking a transform ahead of all; sorting
		// orders are then numbered upward from 10001, so lower orbs draw above higher ones.
		orbSpawnerController.spawningOrbs.Sort(
			delegate( OrbController x, OrbController y)
			{
				if ( x.transform == null && y.transform == null ) 
				{
					return 0;
				}
				else if ( x.transform == null ) 
				{
					return -1;
				}
				else if ( y.transform == null ) 
				{
					return 1;
				}
			
				if ( x.transform.position.y > y.transform.position.y )
					return -1;
				if ( x.transform.position.y < y.transform.position.y )
					return 1;
				return 0;
			}
		);
		int index = 10001;
		foreach ( OrbController orb in orbSpawnerController.spawningOrbs )
		{
			if ( orb.GetSR() != null )
				orb.GetSR().sortingOrder = index++;
		}
	}

	public static int S_GetOrbNum()
	{
		if ( orbSpawnerController == null )
			return 1;
		
		return orbSpawnerController.orbNum;
	}

	public static void ShipOrbs( float time = 0f )
	{
		if ( orbSpawnerController == null )
			return;
		
		orbSpawnerController.StartShip( time );
	}
	public static void S_SetOrbNum( int val )
	{
		if ( orbSpawnerController == null )
			return;
		
		orbSpawnerController.orbNum = val;
	}
	public static void SpawnOrbs()
	{
		if ( orbSpawnerController == null )
		{
			Debug.LogError( "No orb spawnner!!" );
			return;
		}
		orbSpawnerController.StartSpawn();
	}

	public static void OnOrbDie( OrbController oc )
	{
		if ( orbSpawnerController == null || orbSpawnerController.spawningOrbs == null )
			return;
		if ( orbSpawnerController.spawningOrbs.Contains( oc ) )
			orbSpawnerController.spawningOrbs.Remove( oc );
	}

	public static Vector3 GetRandomStartPos()
	{
		if ( orbSpawnerController == null )
			return Vector3.zero;
		
		return orbSpawnerController.GetSpawnPos();
	}

	public int GetReadyOrbNum()
	{
		if ( orbSpawnerController == null || orbSpawnerController.spawningOrbs == null )
			return 0;

		int readyCount = 0;
		foreach ( OrbController orb in orbSpawnerController.spawningOrbs )
		{
			if ( orb.currState == OrbController.STATE.READY || orb.currState == OrbController.STATE.SPAWNING )
				readyCount++;
		}

		return readyCount;
	}

	public int GetOrbNum()
	{
		return orbNum;
	}
	public void SetOrbNum( int val )
	{
		// Negative values are clamped to 0.
		orbNum = Mathf.Max( 0, val );
	}
	public void KillOrbs( bool force = false )
	{
		if ( spawningOrbs == null )
			return;
		
		// Stopping the add check keeps culled orbs from starting a new wave; a release or ship
		// routine in progress keeps running.
		if ( updateDelegate == UpdateCheckAdd )
		{
			updateDelegate = null;
		}
		
		foreach ( OrbController orb in spawningOrbs )
		{
			orb.CullReady( force );
		}
	}
	public bool HasCollectedAll()
	{
		// Unreleased orbs read SPAWNING, so they count as uncollected; an empty list gives true.
		foreach ( OrbController orb in spawningOrbs )
		{
			if ( orb.currState == OrbController.STATE.READY || orb.currState == OrbController.STATE.SPAWNING )
				return false;
		}
		return true;
	}

	public void DoFirstSpawn()
	{
		firstSpawn = false;

		spawnIdx = 0;
		// The first spawn always uses the first prefab, placed at each marker's x and y but at the
		// spawner's own z, without GetSpawnPos.
		for ( int orbIndex = 0 ; orbIndex < firstSpawns.Length ; orbIndex++ )
		{
			GameObject go = (GameObject)Instantiate( orbPrefabs[0].prefab );
			Vector3 pos = firstSpawns[ orbIndex ].transform.position;
			pos.z = transform.position.z;
			go.transform.position = pos;
			spawningOrbs.Add( go.GetComponent<OrbController>() );
		}
		
		// spawnTime is 0 here, so when orbNum is not 0 the interval becomes 0 and UpdateSpawning
		// releases every orb in its first frame.
		spawnTime = 0f;
		spawnTime = Mathf.Max( spawnTime - spawnTimeBuffer, 0f );
		if ( orbNum != 0 )
			spawnInterval = spawnTime / orbNum;
		spawnTimer = 0f;
		updateDelegate = UpdateSpawning;
	}

	public Vector3 GetSpawnPos()
	{
		if ( spawnAreas == null || spawnAreas.Length == 0 )
			return transform.position;

		Vector3 pos;

		BoxCollider2D collider = spawnAreas[ 0 ];
		float randomVal = Random.Range( 0f, 1f );
		// spawnChances holds cumulative shares, so the first entry above the random value picks
		// the box; if none does, the first box is kept.
		for ( int colliderIdx = 0 ; colliderIdx < spawnChances.Length ; colliderIdx++ )
		{
			if ( randomVal < spawnChances[ colliderIdx ] )
			{
				collider = spawnAreas[ colliderIdx ];
				break;
			}
		}

		// A uniform point in the box: its transform position plus offset, spread by half the size
		// each way, with the box's z.
		pos.x = collider.transform.position.x + collider.offset.x + Random.Range( -collider.size.x * 0.5f, collider.size.x * 0.5f );
		pos.y = collider.transform.position.y + collider.offset.y + Random.Range( -collider.size.y * 0.5f, collider.size.y * 0.5f );
		pos.z = collider.transform.position.z;

		return pos;
	}

	public void SpawnAddOrbs()
	{
		if ( !spawnAdds )
			return;
		
		// Half of orbNum rounded up: 30 gives 15, 5 gives 3.
		int addNum = Mathf.CeilToInt( orbNum * 0.5f );
		
		for ( int orbIndex = 0 ; orbIndex < addNum ; orbIndex++ )
		{
			Vector3 pos = GetSpawnPos();
			GameObject go = (GameObject)Instantiate( GetOrbPrefab() );
			go.transform.position = pos;
			spawningOrbs.Add( go.GetComponent<OrbController>() );
		}
		
		// 0.2 minus the default 0.3 buffer clamps to 0, so the extra orbs are released together in
		// one frame.
		spawnTime = 0.2f;
		spawnTime = Mathf.Max( spawnTime - spawnTimeBuffer, 0f );
		if ( orbNum != 0 )
			spawnInterval = spawnTime / orbNum;
		spawnTimer = 0f;
		updateDelegate = UpdateSpawning;
	}

	public void StartSpawn( float time = 0f )
	{
		// Old orbs are faded and forgotten; their later OnOrbDie calls find nothing in the cleared
		// list.
		if ( killWhenSpawn && spawningOrbs != null )
		{
			KillOrbs();
			spawningOrbs.Clear();
		}

		if ( firstSpawn )
		{
			if ( firstSpawns != null && firstSpawns.Length > 0 )
			{
				DoFirstSpawn();
				return;
			}
			else
			{
				firstSpawn = false;
			}
		}

		spawnIdx = 0;
		// collider carries over between iterations, so an orb whose random value matches no entry
		// reuses the previous orb's box.
		BoxCollider2D collider = spawnAreas[ 0 ];
		for ( int orbIndex = 0 ; orbIndex < orbNum ; orbIndex++ )
		{
			Vector3 pos;
			float randomVal = Random.Range( 0f, 1f );
			for ( int colliderIdx = 0 ; colliderIdx < spawnChances.Length ; colliderIdx++ )
			{
				if ( randomVal < spawnChances[ colliderIdx ] )
				{
					collider = spawnAreas[ colliderIdx ];
					break;
				}
			}
			
			GameObject go = (GameObject)Instantiate( GetOrbPrefab() );
			pos.x = collider.transform.position.x + collider.offset.x + Random.Range( -collider.size.x * 0.5f, collider.size.x * 0.5f );
			pos.y = collider.transform.position.y + collider.offset.y + Random.Range( -collider.size.y * 0.5f, collider.size.y * 0.5f );
			pos.z = collider.transform.position.z;

			go.transform.position = pos;
			spawningOrbs.Add( go.GetComponent<OrbController>() );
		}
		
		spawnTime = time;
		// The buffer shortens the release window: time 3 with buffer 0.3 and 30 orbs gives 2.7 /
		// 30 = 0.09 seconds apart, while time 0 releases all at once. With orbNum 0 the previous
		// interval is kept.
		spawnTime = Mathf.Max( spawnTime - spawnTimeBuffer, 0f );
		if ( orbNum != 0 )
			spawnInterval = spawnTime / orbNum;
		spawnTimer = 0f;
		updateDelegate = UpdateSpawning;
	}

	public void StartShip( float time = 0f )
	{
		if ( spawningOrbs == null )
			return;
		
		if ( shippingOrbs == null )
			shippingOrbs = new List<OrbController>();
		
		// Only absorbing or hiding orbs are queued; all orbs stay in spawningOrbs.
		foreach ( OrbController orb in spawningOrbs )
		{
			if ( orb.CanShip() )
			{
				shippingOrbs.Add( orb );
			}
		}
		
		spawnTime = time;
		// Time 5 with buffer 1 and 8 queued orbs gives 0.5 seconds apart before jitter.
		spawnTime = Mathf.Max( spawnTime - shipTimeBuffer, 0f );
		if ( shippingOrbs.Count != 0 )
			spawnInterval = spawnTime / shippingOrbs.Count;
		spawnTimer = 0f;
		updateDelegate = UpdateShipping;
		shipIdx = 0;
	}

	void Awake()
	{
		orbSpawnerController = this;
		
		spawningOrbs = new List<OrbController>();
		
		if ( orbPrefabs != null )
		{
			totalOrbWeight = 0;
			foreach ( PickUpChances chance in orbPrefabs )
			{
				totalOrbWeight += chance.weight;
			}
		}
	}

	void Start () {
		if ( spawnAreas == null || spawnAreas.Length == 0 )
			spawnAreas = GetComponentsInChildren<BoxCollider2D>();
		
		// Each box's share is its area over the total area, stored cumulatively: areas 2 and 6
		// give 0.25 and 1.0.
		spawnChances = new float[ spawnAreas.Length ];
		float areaSum = 0f;
		for ( int colliderIdx = 0 ; colliderIdx < spawnChances.Length ; colliderIdx++ )
		{
			spawnChances[ colliderIdx ] = spawnAreas[ colliderIdx ].size.x * spawnAreas[ colliderIdx ].size.y;
			areaSum += spawnChances[ colliderIdx ];
		}
		float cumulative = 0f;
		for ( int colliderIdx = 0 ; colliderIdx < spawnChances.Length ; colliderIdx++ )
		{
			spawnChances[ colliderIdx ] = cumulative + spawnChances[ colliderIdx ] / areaSum;
			cumulative = spawnChances[ colliderIdx ];
		}
	}
	
	void Update () {
		if ( updateDelegate != null )
			updateDelegate();
	}

	protected void UpdateCheckAdd()
	{
		if ( checkAdd <= 0 )
			return;
		checkAdd--;
		if ( checkAdd != 0 )
			return;
		if ( updateDelegate == UpdateSpawning || updateDelegate == UpdateShipping )
			return;

		if ( HasCollectedAll() )
		{
			// No add wave while SailRepairController.S_GetTimer reports below 0.4.
			if ( SailRepairController.S_GetTimer() < 0.4f )
				return;
			Debug.Log( "SPAWN ADD" );
			SpawnAddOrbs();
		}
	}

	protected void UpdateSpawning()
	{
		spawnTimer -= Time.deltaTime;
		// The loop lets one frame release several orbs when the interval is shorter than a frame;
		// with interval 0 only the break after the last orb ends it.
		while ( spawnTimer <= 0f )
		{
			spawnTimer += spawnInterval;
			if ( spawnIdx >= spawningOrbs.Count )
			{
				updateDelegate = UpdateCheckAdd;
				break;
			}
			else
			{
				spawningOrbs[ spawnIdx ].SpawnMe();
				spawnIdx++;
			}
		}
	}

	protected void UpdateShipping()
	{
		spawnTimer -= Time.deltaTime;
		spawnTime -= Time.deltaTime;
		// Once spawnTime runs out, every remaining orb is shipped in that frame; each gap gets
		// ±20% random jitter, so 0.5 becomes 0.4 to 0.6.
		while ( spawnTimer <= 0f || spawnTime < 0f )
		{
			spawnTimer += spawnInterval + Random.Range( -0.2f * spawnInterval, 0.2f * spawnInterval );
			if ( shippingOrbs.Count != 0 )
				shippingOrbs[ shipIdx++ ].ShipMe();
			
			// With an empty queue shipIdx 0 already equals the count, so the phase ends on its
			// first frame.
			if ( shipIdx >= shippingOrbs.Count )
			{
				updateDelegate = null;
				
				shippingOrbs.Clear();
				break;
			}
		}
	}

	protected GameObject GetOrbPrefab()
	{
		if ( orbPrefabs == null || orbPrefabs.Length == 0 )
			return null;
		
		// Weighted pick: weights 3 and 1 give total 4; rand 0 to 2 picks the first and 3 the
		// second. If every weight is 0 the last prefab is returned.
		int rand = Random.Range( 0, totalOrbWeight );
		int weightSoFar = 0;
		GameObject pick = null;
		foreach ( PickUpChances chance in orbPrefabs )
		{
			pick = chance.prefab;
			weightSoFar += chance.weight;
			if ( weightSoFar > rand )
				break;
		}
		return pick;
	}
}

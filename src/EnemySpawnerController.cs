/*
 * Spawns batches of enemy prefabs around the play area and gives each one a unit direction toward
 * the player. One instance registers itself in a static field during Awake, and the static S_
 * methods do nothing when no instance exists. Start turns the spawnBorder collider's bounds into
 * spawnBounds, which GetStartPos reads according to spawnFrom. S_SpawnEnemies calls spawnDelegate,
 * which Awake points at SpawnEnemyCombination, so a default batch mixes two prefab types.
 */
using UnityEngine;

// This class spawns random enemies at the border of the screen.
public class EnemySpawnerController : MonoBehaviour {

	public enum SPAWNFROM {
		OUTSIDE,			// From the outside of the camera
		INSIDE,				// From the inside of the camera
		TOP, BOTTOM, LEFT, RIGHT
	};
	protected delegate void SpawnDelegate();

	public GameObject[] enemyPrefabs;
	public GameObject lifebarPrefab;

	public BoxCollider spawnBorder; // Visualize bounds we want to spawn in

	public SPAWNFROM spawnFrom = SPAWNFROM.OUTSIDE;

	protected Rect spawnBounds; // Bounds of the border we want to spawn in
	protected GameObject defaultEnemyPrefab;

	public GameObject explosion;

	protected SpawnDelegate spawnDelegate;

	protected int spawnEnemyVal = 0;
	protected int[] primeNumbers = new int[]{2, 3, 5, 7};
	protected float prevFrac = -1f;
	public static EnemySpawnerController enemySpawnerController;

	public static void SetSpawnType(int val) {
		if (enemySpawnerController == null) {
			return;
		}

	}

	// Returns spawn bounds
	public static Rect S_GetSpawnBounds() {
		if (enemySpawnerController == null) {
			// With no spawner registered, an empty Rect is returned.
			return new Rect();
		}
		return enemySpawnerController.spawnBounds;
	}

	public static void S_SetSpawnFrom(SPAWNFROM sf) {
		if (enemySpawnerController == null) {
			return;
		}
		enemySpawnerController.spawnFrom = sf; 
	}

	public static void S_SpawnEnemies(SPAWNFROM sf) {
		if (enemySpawnerController == null) {
			return;
		}
		enemySpawnerController.spawnFrom = sf;
		S_SpawnEnemies();
	}

	public static void S_SpawnEnemies() {
		if (enemySpawnerController == null) {
			return;
		}
		if (enemySpawnerController.spawnDelegate == null) {
			Debug.LogError ("SPAWNDELEGATE IS NULL!!");
		} else {
			enemySpawnerController.spawnDelegate();
		}
	}

	public static void S_SpawnEnemiesStandard(int count) {
		if (enemySpawnerController == null) {
			return;
		}
		enemySpawnerController.SpawnEnemiesStandard(enemySpawnerController.enemyPrefabs[0], count);
	}

	public static void SpawnExplosion(Vector3 pos) {
		if (enemySpawnerController == null || enemySpawnerController.explosion == null) {
			return;
		}

		GameObject.Instantiate(enemySpawnerController.explosion, pos, Quaternion.identity);
	}

	public static void S_SetEnemyPrefabs(GameObject go) {
		if (enemySpawnerController == null) {
			return;
		}
		GameObject[] tempPrefs;
		if (enemySpawnerController.enemyPrefabs == null || enemySpawnerController.enemyPrefabs.Length != 2) {
			// Keeps exactly two slots, both holding the given prefab, so the two-type combination
			// spawns only that prefab.
			tempPrefs = new GameObject[2];
		} else {
			tempPrefs = enemySpawnerController.enemyPrefabs;
		}

		tempPrefs[1] = tempPrefs[0] = go;
		enemySpawnerController.enemyPrefabs = tempPrefs;
	}

	// Finds a starting position for the enemy, at a certain angle off the player
	protected Vector3 GetStartPos(float angle, Rect rect) {
		Vector3 startPos = this.transform.position;
		switch (spawnFrom) {
		case SPAWNFROM.OUTSIDE:
			// Treats angle as a ray from the rect's centre and first places the point on a left or
			// right edge. For a 20x10 rect and angle 0.2, tan ≈ 0.203 gives y ≈ 2.03, inside the
			// half-height of 5, with x = ±10 chosen at random.
			startPos.y = Mathf.Tan(angle) * rect.width * 0.5f;
			startPos.x = (Random.Range(0f, 1f) < 0.5f) ? rect.width * 0.5f : -rect.width * 0.5f;

			if (Mathf.Abs(startPos.y) > rect.height * 0.5f) {
				// If the ray would pass the top or bottom, the point moves there: angle 1.0 gives
				// tan ≈ 1.557 and y ≈ 15.6 > 5, so x = 5 / 1.557 ≈ 3.21 and y = ±5.
				startPos.x = (rect.height * 0.5f / Mathf.Tan(angle));
				startPos.y = (Random.Range(0f, 1f) < 0.5f) ? rect.height * 0.5f : -rect.height * 0.5f;
			}

			// OUTSIDE positions are offsets from the player, while the other cases use the rect's
			// world coordinates directly.
			startPos += PlayerController.GetPlayerPos();
			break;
		case SPAWNFROM.INSIDE:
			// INSIDE spaces heights with GetRandomFrac, which moves by steps of about 0.18 to 0.7
			// wrapped into 0..1, while x stays uniform.
			startPos.y = rect.y + GetRandomFrac() * rect.height;
			startPos.x = Random.Range(rect.x, rect.x + rect.width);
			break;
		case SPAWNFROM.TOP:
			startPos.y = rect.y + rect.height;
			startPos.x = Random.Range(rect.x, rect.x + rect.width);
			break;
		case SPAWNFROM.BOTTOM:
			startPos.y = rect.y;
			startPos.x = Random.Range(rect.x, rect.x + rect.width);
			break;
		case SPAWNFROM.LEFT:
			startPos.x = rect.x;
			startPos.y = Random.Range(rect.y, rect.y + rect.height);
			break;
		case SPAWNFROM.RIGHT:
			startPos.x = rect.x + rect.width;
			startPos.y = Random.Range(rect.y, rect.y + rect.height);
			break;
		}

		return startPos;
	}

	protected float GetRandomFrac() {
		// Start with random number between 0 and 1
		if (prevFrac <= 0) {
			// prevFrac starts at -1, so the first call returns a plain uniform value; a later
			// result of exactly 0 also restarts here.
			prevFrac = Random.Range(0f, 1f);
			return prevFrac;
		}
		if (Random.Range(0f, 1f) < 0.5f) {
			// Steps by a prime times 0.09–0.1. From 0.4, adding 5 × 0.095 gives 0.875, while
			// subtracting 7 × 0.095 gives -0.265, which the wrap below turns into 0.265.
			prevFrac += primeNumbers[Random.Range(0, primeNumbers.Length)] * Random.Range(0.09f, 0.1f);
		} else {
			prevFrac -= primeNumbers[Random.Range(0, primeNumbers.Length)] * Random.Range(0.09f, 0.1f);
		}
		prevFrac = Mathf.Abs(prevFrac % 1);
		Debug.Log ("GetRandomFrac " + prevFrac);
		return prevFrac;
	}

	private void Awake() {
		// The last spawner to wake becomes the static instance.
		enemySpawnerController = this;
		spawnDelegate = new SpawnDelegate (SpawnEnemyCombination);
	}

	private void Start() {
		// defaultEnemyPrefab is read only here, so a later S_SetEnemyPrefabs call changes
		// S_SpawnEnemiesStandard and the combination spawn but not the default and cycle spawns.
		defaultEnemyPrefab = enemyPrefabs[0];
		Bounds bounds = spawnBorder.bounds;
		// Converts the box's world bounds to an x/y Rect; z is dropped.
		spawnBounds = new Rect(bounds.min.x, bounds.min.y, bounds.max.x - bounds.min.x, bounds.max.y - bounds.min.y);
	}

	private void Update() {
	}

	protected void SpawnEnemiesStandard() {
		SpawnEnemiesStandard(defaultEnemyPrefab, GlobalSettings.spawnNum);
	}

	protected void SpawnEnemiesStandard(GameObject type, int num) {
		for (int i = 0; i < num; i++) {			
			GameObject go = GameObject.Instantiate(type);

			// Random.Range(0, 2π) resolves to the float overload, so any angle in the full circle
			// can be drawn.
			go.transform.position = GetStartPos(Random.Range(0, Mathf.PI*2), spawnBounds);
						
			EnemyController ec = go.GetComponent<EnemyController>();

			// The direction is fixed at spawn from the player's position at that moment.
			Vector3 enemyDir = (PlayerController.GetPlayerPos() - go.transform.position).normalized;
			go = GameObject.Instantiate(lifebarPrefab);
			ec.Init(GlobalSettings.enemyLife, 
				GlobalSettings.enemySpeed, 
				enemyDir, // Unit vector towards the player
				null);
				
		}
	}

	protected void SpawnEnemiesCycle() {
		SpawnEnemiesStandard(defaultEnemyPrefab, GlobalSettings.spawnNum);

		spawnEnemyVal++;
		// Cycles spawnEnemyVal through 0, 1 and 2.
		if (spawnEnemyVal > 2) {
			spawnEnemyVal = 0;
		}
	}

	protected void SpawnEnemyCombination() {
		// Works on a copy so the first chosen type can be blanked without touching enemyPrefabs.
		GameObject[] otherTypes = new GameObject[enemyPrefabs.Length];
		for (int i = 0 ; i < otherTypes.Length; i++) {
			otherTypes[i] = enemyPrefabs[i];
		}

		// Grab two random types
		GameObject[] types = new GameObject[2];
		int rndMain = Random.Range(0, enemyPrefabs.Length);
		types[0] = otherTypes[rndMain];
		otherTypes[rndMain] = null;

		// Draws how many steps to walk for the second type. With three prefabs and a first pick of
		// 1, a draw of 0 leaves val at 0, while a draw of 1 moves to 1, finds it blank and lands
		// on 2; either way the second type differs from the first.
		rndMain = Random.Range(0, enemyPrefabs.Length - 1);
		int val = 0;
		if (otherTypes[val] == null) {
			val++;
		}
		for (; rndMain > 0; rndMain--) {
			val++;
			if (val > 2) {
				val = 0;
			}

			if (otherTypes[val] == null) {
				val++;
			}

			if (val > 2) {
				val = 0;
			}
		}

		// A single prefab is both types.
		types[1] = otherTypes.Length > 1 ? otherTypes[val] : types[0];

		// Splits the batch: a spawnNum of 5 gives 2 enemies of the first type and 3 of the second.
		val = GlobalSettings.spawnNum / 2;
		SpawnEnemiesStandard(types[0], val);
		SpawnEnemiesStandard(types[1], GlobalSettings.spawnNum - val);
	}
}

/*
 * Places map spawn zones that release enemies once the player has entered them. Each instance adds
 * itself to the static enemySpawners list in Awake and removes itself in OnDestroy, and the static
 * methods act on that list. A Player trigger sets armed, and TrySpawnEnemies then spawns number
 * enemies inside the zone's box, moving along moveDirection. hasSpawned stops repeats unless
 * useSpawnedFlag is off or the call is forced, and Reset clears both flags for a new map.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEnemySpawnerController : MonoBehaviour {

	// To clear it out
	public static List<MapEnemySpawnerController> enemySpawners = null;

	public GameObject[] enemyPrefabs;
	public int number;
	public Vector2 moveDirection = Vector2.up;

	public bool useSpawnedFlag = true; // If true then we track if some set of enemies in particular has spawned; re-entries don't spawn.

	public BoxCollider2D spawnArea;
	public GameObject lifebarPrefab;
	public GameObject enemyTarget;

	protected Rect spawnBounds;

	protected bool hasSpawned;
	protected bool armed;

	public static int GetSpawnNum() {
		int total = 0;
		foreach (MapEnemySpawnerController msec in enemySpawners) {
			total += msec.number;
		}
		return total;
	}

	public static GameObject[] S_SpawnEnemiesStandard(int num) {
		MapEnemySpawnerController msec;
		GameObject[] spawned = new GameObject[num];
		// num is tested before it drops, so the body sees indices from the original count minus
		// one down to 0. Each enemy comes from a randomly chosen spawner, and a slot stays null
		// when that spawner has no prefabs.
		while (num-- > 0) {
			msec = enemySpawners[Random.Range(0, enemySpawners.Count)];
			GameObject[] fromSpawner = msec.SpawnEnemiesStandard(1);
			if (fromSpawner != null && fromSpawner.Length > 0) {
				spawned[num] = fromSpawner[0];
			}
		}
		return spawned;
	}

	// Calls at the start of a new map
	public static void Reset() {
		if (enemySpawners == null) {
			enemySpawners = new List<MapEnemySpawnerController>();
		}

		foreach (MapEnemySpawnerController msec in enemySpawners) {
			msec.hasSpawned = false;
			msec.armed = false;
		}
	}

	public static void S_TrySpawnEnemies(bool called = false) {
		if (enemySpawners == null) {
			enemySpawners = new List<MapEnemySpawnerController>();
		}

		foreach (MapEnemySpawnerController msec in enemySpawners) {
			// A forced call reaches every spawner; otherwise spawners that already spawned under
			// the flag are skipped.
			if (!msec.useSpawnedFlag || !msec.hasSpawned || called) {
				msec.TrySpawnEnemies(called);
			}
		}
	}

	public void TrySpawnEnemies(bool called = false) {
		// With the flag off, spawning ignores armed; with it on, the zone must be armed and either
		// not yet spawned or forced.
		if (!useSpawnedFlag || (armed && (!hasSpawned || called))) {
			SpawnEnemiesStandard(number);
		}
	}

	protected Vector3 GetStartPos() {
		Vector3 startPos = this.transform.position;
		Debug.Log(spawnArea);
		// Picks a point in the collider's box, offset from the transform without its rotation or
		// scale: size 4 by 2 with offset (1, 0) gives x in -1..3 and y in -1..1.
		startPos.y += Random.Range(0f, spawnArea.size.y) + spawnArea.offset.y - spawnArea.size.y * 0.5f;
		startPos.x += Random.Range(0f, spawnArea.size.x) + spawnArea.offset.x - spawnArea.size.x * 0.5f;

		return startPos;
	}

	private void OnDestroy() {
		if (enemySpawners == null) {
			return;
		}

		if (enemySpawners.Contains(this)) {
			enemySpawners.Remove(this);
		}
	}

	private void Awake() {
		// Starts at null?
		if (enemySpawners == null) {
			enemySpawners = new List<MapEnemySpawnerController>();
		}

		enemySpawners.Add(this);
		if (spawnArea == null) {
			spawnArea = GetComponent<BoxCollider2D>();
		}
	}

	private void Start() {
	}

	private void Update() {
	}

	public GameObject[] SpawnEnemiesStandard(int num) {
		if (enemyPrefabs == null || enemyPrefabs.Length == 0) {
			return null;
		}

		GameObject[] spawned = new GameObject[num];
		// Set before the loop, so even a count of 0 marks the zone as spawned.
		hasSpawned = true;
		for (int i = 0; i < num; i++) {			
			GameObject go = GameObject.Instantiate(enemyPrefabs[Random.Range(0, enemyPrefabs.Length)]);

			go.transform.position = GetStartPos();
						
			EnemyController ec = go.GetComponent<EnemyController>();
			spawned[i] = go;

			ec.Init(GlobalSettings.enemyLife, 
				GlobalSettings.enemySpeed, 
				moveDirection,
				null, enemyTarget);
		}
		return spawned;
	}

	protected void OnTriggerStay2D(Collider2D other) {
		if (hasSpawned || armed || other.tag != "Player") {
			return;
		}

		// Stay also arms, so a player still inside the zone after Reset has cleared the flags arms
		// it again without re-entering.
		armed = true;
	}

	protected void OnTriggerEnter2D(Collider2D other) {
		Debug.Log(other.name);
		if (hasSpawned || other.tag != "Player") {
			return;
		}
			
		armed = true;
	}
}

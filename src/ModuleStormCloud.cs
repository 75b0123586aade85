/*
 * Storm-cloud enemy module with two modes, chosen at each LOWHOLD from StormCloudController.
 * Without the timer flag, it spawns enemies late in LOWHOLD from a growing number of spawners and
 * uses up a round each time. With the flag, it enables enemies one by one at an interval spread
 * over the inhale duration, across LOWHOLD and the following RISE, and calls DoZap at DROP.
 * despawnTimer and despawnInterval are shared between despawning and timed enabling. The module
 * completes only once rounds are used up and timer mode is off.
 */
using UnityEngine;
public class ModuleStormCloud : ModuleBase {

	public MapEnemySpawnerController[] spawners;
	public MapEnemySpawnerController addSpawner;
	public FadeMeInOut[] firstPrompts;
	public FadeMeInOut[] rhythmPrompts;
	public int roundsLeft = 3;

	protected int p5SpawnNumBuffer;
	protected float despawnInterval;
	protected float despawnTimer;
	protected bool spawned;
	protected bool canInteract;
	protected bool hasTimerFlag;
	protected int roundsLeftStart;
	protected int timesSpawned;

	protected float p5spawnTimeStart = .5f;
	protected float p5spawnTimeInterval = .5f;



	public override void FirstActivate(){
		base.gameObject.SetActive (true);
		// roundsLeftStart is set in Init, so if FirstActivate runs first, roundsLeft is reset to
		// 0.
		roundsLeft = this.roundsLeftStart;
	}

	public override void Init(LvlCombinationBController par){
		this.parentBController = par;
		this.playerPather = par.playerPather;
		this.playerBoat = par.playerBoat;

		roundsLeftStart = this.roundsLeft;
	}

	public override bool IsCompleted(){
		if (roundsLeft <= 0 && !hasTimerFlag) {
			return true;
		}
		return false;
	}

	// StateDelegates
	public override void OnStartBegin(){
		// Both prompt groups are checked through their first element, so each array needs at least
		// one entry.
		if (EnemyController.GetEnemyNum () > 0 && !firstPrompts[0].gameObject.activeSelf) {
			foreach (FadeMeInOut fm in firstPrompts) {
				fm.FadeIn (0.5f);
			}
		}
		if (this.hasTimerFlag && !this.rhythmPrompts[0].gameObject.activeSelf) {
			foreach (FadeMeInOut fm in rhythmPrompts) {
				fm.FadeIn (0.5f);
			}
		}
	}
	public override void OnStartUpdate(){
	}
	public override void OnRiseBegin(){
		if (firstPrompts[0].GetIsIn()) {
			foreach (FadeMeInOut fm in firstPrompts) {
				fm.FadeOut (0.5f);
			}
		}
		if (this.hasTimerFlag && this.rhythmPrompts[0].GetIsIn()) {
			foreach (FadeMeInOut fm in rhythmPrompts) {
				fm.FadeOut (0.5f);
			}
		}
	}
	public override void OnRiseUpdate(){
		UpdateEnableTimerEnemies ();
	}
	public override void OnHoldBegin(){
		// Each HOLD draws a new seed; InitSpawnNumBuffer also draws one at LOWHOLD before reading
		// HasDTC and DTCNum.
		StormCloudController.currSeed = Random.Range (0, 10000);
	}
	public override void OnHoldUpdate(){
	}
	public override void OnDropBegin(){
		if (this.hasTimerFlag) {
			StormCloudController.DoZap ();
		}
	}
	public override void OnDropUpdate(){
	}
	public override void OnLowHoldBegin(){
		this.spawned = false;
		InitSpawnNumBuffer ();
		// Only rounds outside timer mode use up roundsLeft.
		if (!hasTimerFlag) {
			roundsLeft--;
		}
	}
	public override void OnLowHoldUpdate(){
		SpawnEnemies ();
		DoTimerStart ();
	}

	protected void InitDespawnTimer(){
		float timeDespawn = GetTimer ();
		this.despawnInterval = 0.7f;
		if (EnemyController.GetDeadEnemiesNum () != 0) {
			// Example: with 1.4 s left and 4 dead enemies, the interval is min(0.7, 0.35) = 0.35,
			// and the first despawn comes after half an interval.
			this.despawnInterval = Mathf.Min (this.despawnInterval, timeDespawn / EnemyController.GetDeadEnemiesNum ());
		}

		this.despawnTimer = this.despawnInterval * .5f;
	}

	protected void UpdateDespawnTime(){
		this.despawnTimer -= Time.deltaTime;
		int safety = 100;
		// If the timer has fallen several intervals below zero, one frame catches up by despawning
		// one enemy per interval.
		while (this.despawnTimer <= 0f && EnemyController.DespawnDeadEnemy () && safety > 0) {
			this.despawnTimer += this.despawnInterval;
		}
	}


	protected void SpawnEnemies(){

		// Spawns at most once per LOWHOLD, once the timer is at 0.5 or below, and only outside
		// timer mode. spawned is set even when no rounds are left.
		if (this.GetTimer () > 0.5f || this.spawned || hasTimerFlag) {
			return;
		}
		this.spawned = true;

		if (this.roundsLeft <= 0) {
			return;
		}

		timesSpawned++;
		// timesSpawned grows by one per spawning round, so round 1 uses the first spawner, round 2
		// the first two, and so on up to the array length.
		for (int i = 0; i < this.spawners.Length && i < timesSpawned; i++) {
			this.spawners [i].TrySpawnEnemies (true);
		}
	}

	protected void DoTimerStart(){
		// The first frame below p5spawnTimeStart enables one enemy at once. It subtracts the
		// overshoot from a fresh interval so that later enables stay on schedule; when exactly one
		// enable is buffered, addSpawner is used instead.
		if (this.GetTimer () < p5spawnTimeStart && p5SpawnNumBuffer > 0 && this.hasTimerFlag){
			if (!spawned) {
				this.spawned = true;
				InitSpawnMoreTimer ();
				despawnTimer -= p5spawnTimeStart - GetTimer ();
				Debug.Log ("p5spawnnum " + p5SpawnNumBuffer);
				if (p5SpawnNumBuffer == 1) {
					this.addSpawner.TrySpawnEnemies (true);
				} else {
					StormCloudController.EnableOnTTC ();
					p5SpawnNumBuffer--;
				}
			} else {
				// Later frames hand over to the shared interval countdown; any enables still left
				// continue in the next RISE through OnRiseUpdate.
				UpdateEnableTimerEnemies ();
			}
		}
	}

	protected void InitSpawnMoreTimer(){
		despawnInterval = p5spawnTimeInterval;
		despawnTimer = despawnInterval;
	}

	protected void UpdateEnableTimerEnemies(){
		if (this.p5SpawnNumBuffer <= 0) {
			return;
		}

		this.despawnTimer -= Time.deltaTime;
		if (this.despawnTimer > 0f) {
			return;
		}

		this.despawnTimer += despawnInterval;
		StormCloudController.EnableOnTTC ();
		p5SpawnNumBuffer--;
	}

	protected void InitSpawnNumBuffer(){
		StormCloudController.currSeed = Random.Range (0, 10000);
		hasTimerFlag = StormCloudController.HasDTC ();
		p5SpawnNumBuffer = StormCloudController.DTCNum ();


		if (p5SpawnNumBuffer == 1) {
			// Enables are spread over 90% of the inhale duration, and a single one uses half of
			// that; for example, a 4 s inhale gives 1.2 s for three enables and 1.8 s for one.
			p5spawnTimeInterval = BreathingCalculator.GetInhaleDuration () * 0.9f / 2;
		} else {
			p5spawnTimeInterval = BreathingCalculator.GetInhaleDuration () * 0.9f / p5SpawnNumBuffer;
		}

		Debug.Log ("p5spawnTimeInterval "  + p5spawnTimeInterval + " " + hasTimerFlag + " " + p5SpawnNumBuffer);
		// Timed enabling starts once the LOWHOLD timer falls below half of timerTargetTime.
		p5spawnTimeStart =  GlobalSettings.timerTargetTime * 0.5f;
		despawnInterval = p5spawnTimeInterval;
		// DoTimerStart sets this to a full interval again before the first timed enable.
		despawnTimer = 0;
	}

}

/*
 * Runs one tornado level module through its cycle of start, rise, hold, drop and low hold phases,
 * which the base class calls as Begin and Update hooks. Each low hold uses up a round, switches
 * between tornado rounds and junk rounds, and fills a buffer with how many enemies to spawn. Those
 * enemies are then spawned over the rest of the low hold and the next rise. Junk arrives with its
 * timer target turned off, and the targets are turned back on one at a time from a queue. During
 * hold, dead enemies are despawned at a steady pace, and the final round wakes the big tornado
 * instead of spawning. The despawnTimer and despawnInterval fields pace both despawning and
 * spawning, so each phase resets them before use.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModuleTornado : ModuleBase {
	public MapEnemySpawnerController junkSpawner;
	public MapEnemySpawnerController tornadoSpawner;
	/// <summary>
	/// Rounds still to play. IsCompleted is true at zero or below, and Init copies the inspector
	/// value into roundsLastStart.
	/// </summary>
	public int roundsLast = 2;
	public LerpScaler bigTornado;
	public GameObject bigTornadoEC;
	protected bool endFlag;

	//----------------------------------------------------

	public FadeMeInOut[] firstPrompts;
	public FadeMeInOut[] secondPrompts;

	/// <summary>
	/// Enemies still to spawn this round. InitSpawnNumBuffer sets it, and each spawn takes one off.
	/// </summary>
	protected int p5SpawnNumBuffer;
	protected float despawnInterval;
	protected float despawnTimer;
	protected bool spawned;
	protected int timesPressed;
	/// <summary>
	/// Starts true, but InitSpawnNumBuffer flips it before the first use, so the first round spawns
	/// junk.
	/// </summary>
	protected bool tornadoFlag = true;

	protected int roundsLastStart;
	protected float timerStartInterval;
	protected float timerStartTimer;
	protected List<TimerTargetController> timerTargets;
	/// <summary>
	/// Spawning in a low hold begins once GetTimer falls below this value.
	/// </summary>
	protected float p5spawnTimeStart = 0.5f;
	protected float p5spawnTimeInterval = 0.5f;

	public override void FirstActivate() {
		base.FirstActivate();
		// Restores the round count saved by Init, so each activation plays the full set of rounds.
		roundsLast = roundsLastStart;
		endFlag = false;
	}

	public override void Init(LvlCombinationBController par) {
		base.Init(par);
		// Kept at least 1, so the scale formula and reactivation always work with a positive
		// count.
		roundsLastStart = Mathf.Max(1, roundsLast);
		if (junkSpawner != null) {
			junkSpawner.enemyTarget = playerBoat;
		}
		if (tornadoSpawner != null) {
			tornadoSpawner.enemyTarget = playerBoat;
		}

		if (timerTargets == null) {
			timerTargets = new List<TimerTargetController>();
		}
	}


	public override bool IsCompleted() {
		return roundsLast <= 0;
	}

	public override bool TryDeactivate() {
		// While bigTornadoEC is assigned, the module refuses to deactivate and stays active.
		if (bigTornadoEC != null && bigTornadoEC.transform != null) {
			return false;
		}
		gameObject.SetActive(false);
		return true;
	}

	public override void OnStartBegin() {
		// Prompts fade in only after the first press and only if they are not already showing, and
		// the second set only on tornado rounds. Indexing [0] needs both arrays to be non-empty.
		if (timesPressed > 0 && !firstPrompts[0].gameObject.activeSelf) {
			foreach (FadeMeInOut fmio in firstPrompts) {
				fmio.FadeIn(0.5f);
			}
		}
		if (timesPressed > 0 && tornadoFlag && !secondPrompts[0].gameObject.activeSelf) {
			foreach (FadeMeInOut fmio in secondPrompts) {
				fmio.FadeIn(0.5f);
			}
		}
	}

	public override void OnStartUpdate() {

	}

	public override void OnRiseBegin() {
		if (timesPressed > 0 && firstPrompts[0].GetIsIn()) {
			foreach (FadeMeInOut fmio in firstPrompts) {
				fmio.FadeOut(0.5f);
			}
		}
		if (timesPressed > 0 && tornadoFlag && secondPrompts[0].GetIsIn()) {
			foreach (FadeMeInOut fmio in secondPrompts) {
				fmio.FadeOut(0.5f);
			}
		}
	}

	public override void OnRiseUpdate() {
		UpdateSpawnMoreEnemies();
		UpdateActivateTimers();
	}

	public override void OnHoldBegin() {
		// The press count sets how big later rounds are, in InitSpawnNumBuffer.
		++timesPressed;
		InitDespawnTimer();
	}

	public override void OnHoldUpdate() {
		UpdateDespawnTime();
	}

	public override void OnDropBegin() {

	}

	public override void OnDropUpdate() {
	}

	public override void OnLowHoldBegin() {
		// A low hold with no hold before it still counts as one press.
		if (timesPressed == 0) {
			timesPressed = 1;
		}

		// The round is taken off before InitSpawnNumBuffer runs. When this reaches zero,
		// IsCompleted is already true, so no new round is set up.
		--roundsLast;
		UnFlagSpawned();
		InitSpawnNumBuffer();
	}

	public override void OnLowHoldUpdate() {
		SpawnEnemiesP5();
		UpdateActivateTimers();
	}

	//----------------------------------------------------

	protected void UnFlagSpawned() {
		spawned = false;
	}

	protected void InitDespawnTimer() {
		// Despawns at most every 0.7s, sped up so that every dead enemy fits into the time left.
		// For example, 2s left with 5 dead gives min(0.7, 0.4) = 0.4, and the first despawn comes
		// after 0.2s.
		float timeLeft = GetTimer();
		despawnInterval = 0.7f;
		if (EnemyController.GetDeadEnemiesNum() != 0) {
			despawnInterval = Mathf.Min(despawnInterval, timeLeft / EnemyController.GetDeadEnemiesNum());
		}
		despawnTimer = despawnInterval * 0.5f;
	}

	protected void UpdateDespawnTime() {
		despawnTimer -= Time.deltaTime;
		// Catches up on several despawns in one frame when the timer is far below zero. It stops
		// when DespawnDeadEnemy returns false or after 100 despawns.
		for (int i = 100; despawnTimer <= 0 && EnemyController.DespawnDeadEnemy() && i > 0; --i) {
			despawnTimer += despawnInterval;
		}
	}

	//----------------------------------------------------

	protected void SpawnEnemiesP5() {
		// The first spawn of a round happens once, guarded by spawned. Every later spawn is left
		// to UpdateSpawnMoreEnemies.
		if (p5SpawnNumBuffer > 0 && GetTimer() < p5spawnTimeStart && !IsCompleted()) {
			if (!spawned) {
				spawned = true;
				Debug.Log("BOOM");
				// IsCompleted rules out zero here, so this branch runs only when roundsLast is 1.
				// It wakes the big tornado and clears the buffer, which ends spawning.
				if (roundsLast <= 1 && bigTornadoEC != null) {
					Debug.Log("BOOMOMOM");
					bigTornadoEC.GetComponent<Collider2D>().enabled = true;
					bigTornadoEC.GetComponent<EnemyController>().enabled = true;
					bigTornadoEC.GetComponent<EnemyController>().Init(1f, 0f, Vector3.zero, null, tornadoSpawner.enemyTarget);
					bigTornadoEC.GetComponent<EnemyMovementController>().enabled = true;
					p5SpawnNumBuffer = 0;
				}
				else {
					if (tornadoFlag) {
						//spawn tornado
						tornadoSpawner.SpawnEnemiesStandard(1);
					}
					else {
						//spawn junk
						GameObject[] junk = junkSpawner.SpawnEnemiesStandard(1);
						// The spawned junk's timer target is queued even when it is null.
						// UpdateActivateTimers later drops null entries.
						if (junk[0] != null) {
							TimerTargetController ttc = junk[0].GetComponent<TimerTargetController>();
							timerTargets.Add(ttc);
							if (ttc != null) {
								ttc.enabled = false;
							}
						}
					}
					--p5SpawnNumBuffer;
				}
				InitSpawnMoreTimer();
				// Takes off how far the timer has already passed the start, then shrinks the
				// result by 0.1 for junk or 0.01 for tornadoes, which brings the second spawn
				// forward. For example, an interval of 0.4 and an overshoot of 0.02 gives 0.38 ×
				// 0.1 = 0.038s for junk.
				despawnTimer -= (p5spawnTimeStart - GetTimer());
				if (!tornadoFlag) {
					despawnTimer *= 0.1f;
				}
				else {
					despawnTimer *= 0.01f;
				}
			}
			else {
				UpdateSpawnMoreEnemies();
			}
		}
	}

	protected void InitSpawnMoreTimer() {
		despawnInterval = p5spawnTimeInterval;
		despawnTimer = despawnInterval;
	}

	protected void UpdateSpawnMoreEnemies() {
		if (p5SpawnNumBuffer <= 0 || IsCompleted()) {
			return;
		}

		despawnTimer -= Time.deltaTime;
		if (despawnTimer <= 0f) {
			despawnTimer += despawnInterval;
			if (tornadoFlag) {
				//spawn tornado
				tornadoSpawner.SpawnEnemiesStandard(1);
			}
			else {
				//spawn junk
				GameObject[] junk = junkSpawner.SpawnEnemiesStandard(1);
				if (junk[0] != null) {
					TimerTargetController ttc = junk[0].GetComponent<TimerTargetController>();
					timerTargets.Add(ttc);
					if (ttc != null) {
						ttc.enabled = false;
					}
				}
			}
			--p5SpawnNumBuffer;

			// The target scale shrinks from 1 towards 0.3 as rounds run out. With roundsLastStart
			// 5 and roundsLast 4, it is 0.3 + 0.7 × 2/4 = 0.65; with two rounds or fewer left, it
			// is 0.3.
			float scaleAmt = 0.3f + 0.7f * Mathf.Max(0f, roundsLast - 2f) / Mathf.Max(1, roundsLastStart - 1);

			// Rescales only on tornado rounds. The last spawn of the round is skipped when endFlag
			// is set.
			if (bigTornado != null && tornadoFlag && !(p5SpawnNumBuffer == 0 && tornadoFlag && endFlag)) {
				bigTornado.LerpToScale(scaleAmt);
			}
		}
	}


	protected void InitSpawnNumBuffer() {
		if (IsCompleted()) {
			return;
		}

		tornadoFlag = !tornadoFlag;
		if (tornadoFlag) {
			p5SpawnNumBuffer = tornadoSpawner.number;
			// Tornado rounds during the first two presses spawn only a single tornado.
			if (timesPressed <= 2) {
				p5SpawnNumBuffer = 1;
			}
		}
		else {
			// Integer division already floors, so 5 presses give 5/2 + 1 = 3 junk.
			p5SpawnNumBuffer = Mathf.FloorToInt(timesPressed / 2) + 1;
		}

		Debug.Log("p5spawnTimeInterval " + p5spawnTimeInterval);

		// The spawn window opens at the larger of half the remaining timer and 0.7 ×
		// timerTargetTime, and spawns are spread evenly across it. For example, timer 4 and target
		// time 2 give max(2, 1.4) = 2, so 3 junk come every 0.667s.
		p5spawnTimeStart = Mathf.Max(GetTimer() * 0.5f, (GlobalSettings.timerTargetTime) * 0.7f);
		p5spawnTimeInterval = p5spawnTimeStart / p5SpawnNumBuffer;

		// Spreads the turning on of queued timer targets over the inhale time, less half of
		// timerTargetTime. The timer starts at zero, so the first target can turn on right away.
		timerStartInterval = (BreathingCalculator.GetInhaleDuration() - (GlobalSettings.timerTargetTime * 0.5f)) / p5SpawnNumBuffer;
		timerStartTimer = 0f;
	}


	protected void UpdateActivateTimers() {

		timerStartTimer -= Time.deltaTime;
		if (timerStartTimer > 0f) {
			return;
		}

		// With an empty queue the timer stays at zero, so a newly queued target turns on at once.
		if (timerTargets == null || timerTargets.Count == 0) {
			timerStartTimer = 0f;
			return;
		}

		timerStartTimer += timerStartInterval;

		// A null entry still uses up one interval before it is removed.
		if (timerTargets[0] == null) {
			timerTargets.RemoveAt(0);
			return;
		}

		Debug.Log("YEAAH");
		timerTargets[0].enabled = true;
		timerTargets.RemoveAt(0);
	}

}

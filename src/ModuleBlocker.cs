/*
 * Orb-collecting module. It spawns orbs and obstacles, has the orb absorber follow the player
 * during RISE, and uses up one round at each LOWHOLD. Update refreshes the score counters every
 * frame, and CalcNewOrbCount uses them to raise the next round's orb count step by step through
 * orbspawnAmount. At LOWHOLD, obstacles spawn again once the player has pressed more than three
 * times and the cooldown has run out. The module completes when roundsLast reaches zero.
 */
using UnityEngine;
public class ModuleBlocker : ModuleBase {

	public OrbAbsorber orbAbsorber;
	public OrbSpawnerController orbSpawner;
	public ObstacleSpawner[] obstacleSpawners;
	protected int currOrbs;
	protected int dispCurrOrbs;
	protected int prevOrbs;
	protected int highestOrbInRound;
	protected bool hasStartAbsorb;
	protected int timesPressed;
	/// <summary>
	/// These values are ascending thresholds; the next orb count is the first entry above the best
	/// gain seen in any round.
	/// </summary>
	public int[] orbspawnAmount = {2, 4, 8, 12, 16, 20, 28, 36, 44};
	public int roundsLast = 2;
	public bool spawnOnActivate = true;
	public float obstacleSpawnCounter;
	public float obstacleSpawnInterval = 2f;

	public FadeMeInOut prompt;
	protected bool hasPromptSpawned;

	public override void FirstActivate(){
		base.FirstActivate ();
		CalcNewOrbCount (0f, 0);
		if (spawnOnActivate) {
			orbSpawner.StartSpawn (0f);
			foreach (ObstacleSpawner os in this.obstacleSpawners) {
				os.SpawnObstacles (-1);
			}
		}
		timesPressed = 0;
	}

	public override bool IsCompleted(){
		if (roundsLast <= 0) {
			return true;
		}
		return false;
	}

	public override bool TryDeactivate(){
		this.gameObject.SetActive (false);
		return true;
	}

	// StateDelegates
	public override void OnStartBegin(){
		// The score at START is the baseline for this round's gain.
		prevOrbs = currOrbs;

		if (!this.hasPromptSpawned && this.prompt != null) {
			this.prompt.FadeIn (0.5f);
			this.hasPromptSpawned = true;
		}
	}
	public override void OnRiseBegin(){


		if (this.hasPromptSpawned && this.prompt != null && this.prompt.GetIsIn ()) {
			this.prompt.FadeOut (0.5f);
		}

		orbAbsorber.OnStartHold ();
		hasStartAbsorb = false;
	}
	public override void OnRiseUpdate(){
		UpdatePlayerStartToucher ();
		UpdatePlayerPos ();
		UpdateDisableOrbOnRise ();
	}
	public override void OnHoldBegin(){
		timesPressed++;

		orbAbsorber.OnRelease ();
		if (orbSpawner.killWhenSpawn) {
			orbSpawner.KillOrbs (false);
		}
	}
	public override void OnDropBegin(){
		orbSpawner.StartShip (GetTimer ());
	}
	public override void OnLowHoldBegin(){ // spawning orb at lowhold for timing related stuff
		// roundsLast goes down before the completion check, so with the default of 2 the second
		// LOWHOLD completes the module and skips spawning.
		roundsLast--;
		if (!WinConController.HasWin () && !IsCompleted ()) {
			CalcNewOrbCount (GetTimer (), timesPressed);
			orbSpawner.StartSpawn (GetTimer ());

			// obstacleSpawnCounter is a cooldown that Update reduces by time scaled by
			// moveTimescale, so it does not run down while that timescale is zero.
			if (obstacleSpawnCounter <= 0f && timesPressed > 3) {
				obstacleSpawnCounter = obstacleSpawnInterval;
				foreach (ObstacleSpawner os in obstacleSpawners) {
					os.SpawnObstacles (-1);
				}
			}
		}
	}
	public override void OnLowHoldUpdate(){
	}


	protected void UpdatePlayerPos(){
		orbAbsorber.SetTargetMove (playerPather.transform.position);
	}

	protected void UpdatePlayerStartToucher(){
		// The toucher is enabled once per rise, as soon as the press has lasted 0.5 s; OnRiseBegin
		// clears hasStartAbsorb.
		if (hasStartAbsorb || GetPressTime () < .5f) {
			return;
		}
		hasStartAbsorb = true;
		orbAbsorber.EnableToucher ();
	}

	protected void CalcNewOrbCount(float time, int timesPressed){
		if(this.orbspawnAmount == null){
			return;
		}
	
		// currOrbs - prevOrbs is the score gained since the last START. The best gain is capped at
		// the spawner's current orb number, so when that number is one of the entries, the count
		// rises by at most one step.
		highestOrbInRound = Mathf.Max (highestOrbInRound, this.currOrbs - this.prevOrbs);

		int numOrbsMax = this.orbSpawner.GetOrbNum ();
		
		highestOrbInRound = Mathf.Min (highestOrbInRound, numOrbsMax);

		int newOrbSpawnNum = 0;
		
		// Example: a best gain of 5 stops at 8. A gain of 44 or more finds no larger entry and
		// keeps the last one, 44.
		for (int i = 0; i < this.orbspawnAmount.Length; i++) {
			newOrbSpawnNum = this.orbspawnAmount [i];
			if (highestOrbInRound < newOrbSpawnNum) {
				break;
			}
		}
		
		this.orbSpawner.SetOrbNum (newOrbSpawnNum);
	}

	protected void Update(){
		UpdateObstacleSpawnCounter ();
		UpdateCurrOrbCounters ();
	}
	protected void UpdateDisableOrbOnRise(){
		if (GetTimer () <= 0f) {
			orbAbsorber.DisableOrbToucher ();
		}
	}
	protected void UpdateObstacleSpawnCounter(){
		if (obstacleSpawnCounter > 0f) {
			obstacleSpawnCounter -= Time.deltaTime * GlobalSettings.moveTimescale;
		}
	}
	protected void UpdateCurrOrbCounters(){
		currOrbs = WinConController.CurrScore ();
		dispCurrOrbs = WinConController.CurrScoreDisp ();
	}

}

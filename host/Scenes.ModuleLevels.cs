using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The module levels: each runs LvlCombinationBController (press to inhale) over its modules and ends on
/// EndGameScreen's stars, or on the game-over panel when the hearts run out.
/// </summary>
public static partial class Scenes {
	/// <summary>Boards with a finish line; the prototype menu picks the control type (FLICK until one is picked).</summary>
	static void Level_FinishLine() {
		FinishLineModule(ModuleLevel(-6f, "Ship", 1000, 3000, 5000), 3);
	}

	/// <summary>Storm clouds fly at the ship each low hold from a spawner that the ship arms by lying in its area.</summary>
	static void Level_StormCloud() {
		LvlCombinationBController lcbc = EnemyLevel(1000, 2000, 3000);
		ModuleStormCloud m = new GameObject("ModuleStormCloud").AddComponent<ModuleStormCloud>();
		m.spawners = new[] { MapSpawner("CloudSpawner", lcbc, 0, 5, 10.8f, 10f, StormCloud()) };
		m.addSpawner = MapSpawner("AddSpawner", lcbc, 0, 5, 10.8f, 10f, StormCloud());
		m.firstPrompts = new[] { Art<FadeMeInOut>("FirstPrompt", m.transform) };
		m.rhythmPrompts = new[] { Art<FadeMeInOut>("RhythmPrompt", m.transform) };
		AddModule(lcbc, m);
	}

	/// <summary>Rounds of junk (timer targets) and tornadoes from the top; the big tornado comes down on the last round.</summary>
	static void Level_Tornado() {
		LvlCombinationBController lcbc = EnemyLevel(1000, 2000, 3000);
		ModuleTornado m = EnemyRounds(lcbc, Junk(), Tornado(false), 4);
		GameObject big = Put("BigTornado", null, 0, 8, typeof(LerpScaler), typeof(CircleCollider2D));
		Tornado(big, true);
		big.GetComponent<Collider2D>().enabled = big.GetComponent<EnemyController>().enabled = big.GetComponent<EnemyMovementController>().enabled = false;
		m.bigTornado = big.GetComponent<LerpScaler>(); m.bigTornadoEC = big;
	}

	/// <summary>Rounds of enemies from the left and right borders that head for the player at the centre.</summary>
	static void Level_Enemies() {
		GameObject enemy = new GameObject("Enemy", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Seeker), typeof(StandardEnemyController));
		enemy.tag = "Enemy";
		enemy.GetComponent<StandardEnemyController>().homing = true;
		ModuleTornado m = EnemyRounds(EnemyLevel(1000, 2000, 3000), Engine.Prefab(enemy), enemy, 4);
		m.junkSpawner.transform.position = new Vector3(-5, 0, 0); m.tornadoSpawner.transform.position = new Vector3(5, 0, 0);
		m.junkSpawner.spawnArea.size = m.tornadoSpawner.spawnArea.size = new Vector2(1f, 10f);
	}

	/// <summary>Orbs to collect each breath, more after a good round, and logs that cross the ship's row from the fourth breath.</summary>
	static void Level_Blocker() {
		// made before the breath controller, so that their Start runs before the level starts and spawns
		OrbSpawnerController orbs = Put("OrbSpawner", null, 0, 3).AddComponent<OrbSpawnerController>();
		Put("OrbArea", orbs.transform, 0, 0, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(8f, 8f);
		GameObject orb = Trigger<CircleCollider2D>(new GameObject("Orb", typeof(SpriteRenderer), typeof(Animator))).gameObject;
		orbs.orbPrefabs = new[] { new OrbSpawnerController.PickUpChances { prefab = Engine.Prefab(orb), weight = 1 } };
		orb.AddComponent<OrbController>();
		ObstacleSpawner logs = new GameObject("LogSpawner").AddComponent<ObstacleSpawner>();
		foreach (Transform side in Points(logs.transform, -6, -6, 6, -6)) side.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
		logs.blockSpawnNumWeightPool = new[] { 0f, 1f };
		logs.doCheckFlipMovingObstacle = true;
		GameObject log = Trigger<BoxCollider2D>(new GameObject("Log", typeof(SpriteRenderer), typeof(ObstacleController))).gameObject;
		MovingObstacle move = log.AddComponent<MovingObstacle>();
		move.direction = Vector3.right; move.speedMin = move.speedMax = 2f;
		logs.prefabs = new[] { Engine.Prefab(log) };

		LvlCombinationBController lcbc = ModuleLevel(-6f, "Ship", 100, 200, 300);
		orbs.targetShip = lcbc.playerBoat;
		ModuleBlocker m = new GameObject("ModuleBlocker").AddComponent<ModuleBlocker>();
		m.orbSpawner = orbs; m.obstacleSpawners = new[] { logs }; m.roundsLast = 5;
		m.orbAbsorber = Put("OrbAbsorber", null, 0, -4, typeof(Rigidbody2D)).AddComponent<OrbAbsorber>();
		m.orbAbsorber.GetComponent<Rigidbody2D>().isKinematic = true;
		m.orbAbsorber.restPosition = m.orbAbsorber.transform.position;
		m.orbAbsorber.orbToucher = Trigger<CircleCollider2D>(Put("OrbToucher", m.orbAbsorber.transform, 0, 0));
		m.orbAbsorber.orbToucher.tag = "Player";
		AddModule(lcbc, m);
	}

	/// <summary>Two boards with a finish line, then breathing on until the score reaches the just-breathe target.</summary>
	static void Level_JustBreath() {
		LvlCombinationBController lcbc = ModuleLevel(-6f, "Ship", 100, 200, 300);
		FinishLineModule(lcbc, 2);
		AddModule(lcbc, new GameObject("ModuleJustBreath").AddComponent<ModuleJustBreath>());
	}

	// ---- module level helpers ----

	/// <summary>A module level whose ship sits at the centre as the "Player" that enemies head for, with the source of their explosions.</summary>
	static LvlCombinationBController EnemyLevel(int rating1, int rating2, int rating3) {
		LvlCombinationBController lcbc = ModuleLevel(0f, "Player", rating1, rating2, rating3);
		EnemySpawnerController explosions = new GameObject("EnemySpawner").AddComponent<EnemySpawnerController>();
		explosions.explosion = Engine.Prefab(new GameObject("Explosion", typeof(SpriteRenderer), typeof(Animator), typeof(ExplosionController)));
		// its Start reads a first prefab and the border; nothing in the game calls it to spawn
		explosions.enemyPrefabs = new[] { explosions.explosion };
		explosions.spawnBorder = explosions.gameObject.AddComponent<BoxCollider>();
		explosions.spawnBorder.size = new Vector3(10.8f, 19.2f, 1f);
		return lcbc;
	}

	/// <summary>A map spawner of the prefab at (x, y), its trigger area w x h, aimed at the ship.</summary>
	static MapEnemySpawnerController MapSpawner(string name, LvlCombinationBController lcbc, float x, float y, float w, float h, GameObject prefab) {
		MapEnemySpawnerController s = Put(name, null, x, y).AddComponent<MapEnemySpawnerController>();
		s.spawnArea = Trigger<BoxCollider2D>(s.gameObject);
		s.spawnArea.size = new Vector2(w, h);
		s.enemyPrefabs = new[] { prefab };
		s.number = 1;
		s.enemyTarget = lcbc.playerBoat;
		return s;
	}

	/// <summary>
	/// A ModuleTornado of the rounds given, as the breath controller's module: junk spawned from the top left, the
	/// other enemy (tornadoes) from the top right, its prompts.
	/// </summary>
	static ModuleTornado EnemyRounds(LvlCombinationBController lcbc, GameObject junk, GameObject other, int rounds) {
		ModuleTornado m = new GameObject("ModuleTornado").AddComponent<ModuleTornado>();
		m.junkSpawner = MapSpawner("JunkSpawner", lcbc, -3, 9, 4f, 1f, junk);
		m.tornadoSpawner = MapSpawner("TornadoSpawner", lcbc, 3, 9, 4f, 1f, other);
		m.tornadoSpawner.number = 2;
		m.roundsLast = rounds;
		m.firstPrompts = new[] { Art<FadeMeInOut>("FirstPrompt", m.transform) };
		m.secondPrompts = new[] { Art<FadeMeInOut>("SecondPrompt", m.transform) };
		AddModule(lcbc, m);
		return m;
	}

	/// <summary>A timer target that drifts at the player; it can be hit only while its ring is closed.</summary>
	static GameObject Junk() {
		GameObject j = new GameObject("Junk", typeof(SpriteRenderer), typeof(FadeMeInOut), typeof(CircleCollider2D), typeof(EnemyMovementController));
		j.tag = "Enemy";
		j.AddComponent<TimerTargetController>().life = GlobalSettings.timerTargetLife;
		return Engine.Prefab(j);
	}

	/// <summary>A tornado prefab: an enemy that follows its Seeker path to the player, its body a chain of segments.</summary>
	static GameObject Tornado(bool big) { return Engine.Prefab(Tornado(Trigger<CircleCollider2D>(new GameObject("Tornado")).gameObject, big)); }
	static GameObject Tornado(GameObject t, bool big) {
		t.tag = "Enemy";
		t.AddComponent<SpriteRenderer>(); t.AddComponent<Seeker>(); t.AddComponent<EnemyController>();
		t.AddComponent<EnemyMovementController>().usePathfinding = true;
		TornadoGenerator gen = t.AddComponent<TornadoGenerator>();
		gen.tornadoPrefab = Engine.Prefab(new GameObject("TornadoSegment", typeof(SpriteRenderer), typeof(TornadoSegment)));
		gen.isBigOne = big; gen.startOffsetY = 0.5f;
		return t;
	}

	/// <summary>
	/// A storm cloud: a directional target first (the path has to cross it from its marked side), then, if missed, a
	/// timer target that can be hit only while its ring is closed and that zaps the player at the next exhale.
	/// </summary>
	static GameObject StormCloud() {
		GameObject c = new GameObject("StormCloud", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(StormCloudMovement), typeof(DirectionalTargets));
		c.tag = "Enemy";
		TimerTargetController ttc = c.AddComponent<TimerTargetController>();
		ttc.enabled = false; ttc.life = GlobalSettings.timerTargetLife;
		ttc.damageOnHit = ttc.despawnOnTime = ttc.disappearOnTime = false;
		c.AddComponent<StormCloudController>();
		return Engine.Prefab(c);
	}

	/// <summary>
	/// The parts every module level shares: the ship at (0, shipY) tagged shipTag (its PlayerBoatMovement keeps the
	/// health the hearts show), the finger's path with its damage box and route marker, the breath indicator at the
	/// centre, the countdown, rating rings, hearts, score keeper, the end screen with its star thresholds and the
	/// game-over panel. The caller gives the breath controller its modules.
	/// </summary>
	static LvlCombinationBController ModuleLevel(float shipY, string shipTag, int rating1, int rating2, int rating3) {
		// CameraController measures the screen in world units (the storm clouds' curves use it)
		GameObject.FindWithTag("MainCamera").AddComponent<CameraController>();
		PlayerTouchController touch = TouchController();
		GameObject ship = Put("Ship", null, 0, shipY, typeof(Rigidbody2D), typeof(PlayerBoatMovement));
		ship.tag = shipTag;
		ship.GetComponent<Rigidbody2D>().isKinematic = true;
		Trigger<CircleCollider2D>(ship);
		PlayerPathController pather = Put("PlayerPather", null, 0, 0, typeof(TrailRenderer), typeof(Rigidbody2D), typeof(RouteMarker)).AddComponent<PlayerPathController>();
		pather.tag = "Pather";
		pather.GetComponent<Rigidbody2D>().isKinematic = true;
		Trigger<CircleCollider2D>(pather.gameObject).radius = 0.2f;
		pather.pdc = Trigger<BoxCollider2D>(Put("PlayerDamager", pather.transform, 0, 0)).gameObject.AddComponent<PlayerDamagerController>();
		PlayerController bi = Indicator(0);
		new GameObject("WinCon").AddComponent<WinConController>();
		Sounds();
		HeartContainer hearts = new GameObject("Hearts").AddComponent<HeartContainer>();
		hearts.firstHeart = Put("Heart", hearts.transform, -4, 8.5f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		hearts.sprites = new[] { new Sprite { name = "HeartFull" }, new Sprite { name = "HeartEmpty" } };

		EndGameScreen end = new GameObject("EndGameScreen").AddComponent<EndGameScreen>();
		end.rating1 = rating1; end.rating2 = rating2; end.rating3 = end.maxScore = rating3;
		GameObject panel = Put("EndPanel", end.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut));
		panel.SetActive(false);
		end.fadeInElements = new[] { panel.GetComponent<FadeMeInOut>() };
		end.coinBar = Put("EndScoreBar", panel.transform, -1, 0, typeof(CoinBar)).GetComponent<CoinBar>();
		end.coinBar.firstCoin = Put("Coin", end.coinBar.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		end.scoreText = Label("EndScore", panel.transform).gameObject.AddComponent<NumberRunner>();
		end.starSpriteGOs = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) end.starSpriteGOs[i] = Put("EndStar" + i, panel.transform, i - 1, 2, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		end.starSprite = new Sprite { name = "StarOn" };
		end.endElements = new[] { EndButton("Replay", "EndGameScreen.OnReplay", end.transform), EndButton("Continue", "EndGameScreen.OnContinue", end.transform) };

		LvlCombinationBController lcbc = new GameObject("BreathController").AddComponent<LvlCombinationBController>();
		lcbc.touchController = touch; lcbc.playerBoat = ship; lcbc.playerPather = pather; lcbc.pdc = pather.pdc; lcbc.breathIndicator = bi;
		lcbc.BIBG = Put("BreathIndicatorBG", bi.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		lcbc.countdownText = Label("Countdown", null);
		lcbc.guitText = Put("BreathDebug", null, 0, 0, typeof(GUIText)).GetComponent<GUIText>();
		lcbc.perfectFeedbackRings = new[] { Ring("Perfect"), Ring("Great"), Ring("Good") };
		lcbc.endScreen = EndButton("GameOver", "Replay: LvlCombinationBController.OnEndYes | Menu: LvlCombinationBController.OnEndNo", null);
		lcbc.endScreen.gameObject.SetActive(false);
		return lcbc;
	}

	/// <summary>A button's label, naming the method it calls, with the fader that shows it.</summary>
	static FadeMeInOut EndButton(string name, string calls, Transform parent) {
		Text t = Label(name, parent);
		t.text = calls;
		return t.gameObject.AddComponent<FadeMeInOut>();
	}

	/// <summary>
	/// A ModuleFinishLine of the rounds given, as the breath controller's next module: the boat steered by its
	/// control type, the finish line whose coin rises with a timed release, boards from a spawner, the score labels,
	/// the score screen between breaths and the prototype menu that picks the control type.
	/// </summary>
	static ModuleFinishLine FinishLineModule(LvlCombinationBController lcbc, int rounds) {
		ModuleFinishLine m = new GameObject("ModuleFinishLine").AddComponent<ModuleFinishLine>();
		m.roundsLeft = rounds;
		m.boat = lcbc.playerBoat.GetComponent<PlayerBoatMovement>(); m.pather = lcbc.playerPather; m.routeMarker = m.pather.GetComponent<RouteMarker>();
		m.finishLine = Trigger<BoxCollider2D>(Put("FinishLine", null, 0, 12, typeof(FinishLine))).GetComponent<FinishLine>();
		m.finishLine.GetComponent<BoxCollider2D>().size = new Vector2(10.8f, 1f);
		m.finishLine.scoreText = Label("FinishScore", m.finishLine.transform);
		m.finishLine.bigCoin = Animated("FinishBigCoin", m.finishLine.transform);
		m.finishLine.pickupValue = 100;
		m.finishLine.scoreText.text = "100";
		m.obstacleSpawner = new GameObject("BoardSpawner").AddComponent<PrefabSpawner>();
		m.obstacleSpawner.prefabs = new[] { Board("Coins_A"), Board("Coins_B") };
		m.obstacleSpawner.spawnNumWeightPool = new[] { 0f, 1f };
		Put("SpawnArea", m.obstacleSpawner.transform, 0, 10, typeof(BoxCollider2D));
		Transform ui = new GameObject("GameUI").transform;
		m.textScoreTop = Label("ScoreTop", ui).gameObject.AddComponent<NumberRunner>();
		m.textScore = Label("Score", ui); m.textMultiplier = Label("Multiplier", ui);
		InterbreathCoinOnly scores = new GameObject("ScoreScreen").AddComponent<InterbreathCoinOnly>();
		scores.perfectFeedbackText = new[] { Animated("BoardFull", scores.transform), Animated("BoardGreat", scores.transform), Animated("BoardGood", scores.transform) };
		PrototypeMenu menu = new GameObject("PrototypeMenu").AddComponent<PrototypeMenu>();
		menu.boat = m.boat; menu.module = m; menu.spawner = m.obstacleSpawner;
		AddModule(lcbc, m);
		return m;
	}

	/// <summary>Adds m to the end of the breath controller's modules.</summary>
	static void AddModule(LvlCombinationBController lcbc, ModuleBase m) {
		ModuleBase[] all = lcbc.gameModules ?? new ModuleBase[0];
		Array.Resize(ref all, all.Length + 1);
		all[all.Length - 1] = m;
		lcbc.gameModules = all;
	}
}

/*
 * Builds the infinite-runner scenes in code. Each entry point makes a spawner, fills its board
 * prefabs and pools, and passes it to InfiniteRun. InfiniteRun creates the boat, pather, labels,
 * module, end screen, breath controller and game starter, and links them by assigning fields.
 * Small factory helpers create a GameObject with the listed components and return the part the
 * caller needs. Objects that others point to are created first: the ship, pather and finish line
 * exist before the module and breath controller that hold them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level_Infinite, the main game: the start screen (the boat swims to the Play pickup), the breathing run over
/// boards from InfiniteRunnerSpawnerCat, and the end screen. Level_Infinite_Fixed is the same run fed by the older
/// fixed-order InfiniteRunnerSpawner.
/// </summary>
public static partial class Scenes {
	static void Level_Infinite() {
		// The main prefabs are the two coin boards, and there is one sub-pool of rock boards.
		// Board("Rocks_A", 0, 3) places rocks at x 0 and x 3.
		InfiniteRunnerSpawnerCat s = new GameObject("Spawner").AddComponent<InfiniteRunnerSpawnerCat>();
		s.prefabs = new[] { Board("Coins_A", 0), Board("Coins_B", 0) };
		s.subPools = new[] { new InfiniteRunnerSpawnerCat.PoolEntry { pool = new[] { Board("Rocks_A", 0, 3), Board("Rocks_B", 0, -3) } } };
		// An empty array, not null, so this run has no tutorial boards.
		s.tutorialBoards = new InfiniteRunnerSpawnerCat.TutorialBoards[0];
		ElementBoards(s);
		InfiniteRun(s);
		// These run after InfiniteRun, so every object it created already exists when they are
		// called.
		DevMenu();
		Onboarding();
		SidePanel(s);
	}

	static void Level_Infinite_Fixed() {
		// This run spawns two main boards first and two per sub-pool entry. It also has a
		// rock-free tutorial board and one boss pack of difficulty 0.
		InfiniteRunnerSpawner s = new GameObject("Spawner").AddComponent<InfiniteRunnerSpawner>();
		s.prefabs = new[] { Board("Coins_A", 0), Board("Coins_B", 0) };
		s.firstSpawnNum = 2;
		s.subPools = new[] { new InfiniteRunnerSpawner.PoolEntry { pool = new[] { Board("Rocks_A", 0, 3), Board("Rocks_B", 0, -3) }, spawnNum = 2 } };
		// With no rock arguments, Board gives only the five coins.
		s.tutorialBoards = new[] { Board("Tutorial_1") };
		s.bossPacks = new[] { new InfiniteRunnerSpawner.BossPack { difficulty = 0, boards = new[] { Board("Pack_1", 0, 3) } } };
		InfiniteRun(s);
	}

	/// <summary>
	/// A board prefab: it comes in along the spline through its waypoints, then scrolls down past the boat; its
	/// Despawner clears it at the next inhale. Coins lie in the boat's lane, reached during a full exhale; the rocks
	/// (at the x given) come after them, to be dodged with a flick at the release. Other pieces go on in the same way.
	/// </summary>
	static GameObject Board(string name, params float[] rocks) {
		GameObject b = BoardRoot(name);
		// The coins sit on x 0 at local y 0, 2, 4, 6 and 8, each a trigger of radius 0.4.
		for (int i = 0; i < 5; i++) {
			SimplePickup coin = Put("Coin", b.transform, 0, 2 * i, typeof(SimplePickup)).GetComponent<SimplePickup>();
			coin.addMultiplier = 0.5f;
			Trigger<CircleCollider2D>(coin.gameObject).radius = 0.4f;
		}
		// Each rock goes at local y 18, above the last coin at y 8. Board("Rocks_B", 0, -3) gives
		// rocks at (0, 18) and (-3, 18).
		foreach (float x in rocks) Trigger<BoxCollider2D>(Put("Rock", b.transform, x, 18, typeof(ObstacleController)));
		// The board returned is what Engine.Prefab makes of the finished root.
		return Engine.Prefab(b);
	}

	/// <summary>The scene around the spawner s: boat, touch, breath controller and its module, start and end screens.</summary>
	static void InfiniteRun(PrefabSpawner s) {
		// All the weight is on the second entry; the first has weight 0.
		s.spawnNumWeightPool = new[] { 0f, 1f };
		// The spawn area sits 10 units above the spawner.
		Put("SpawnArea", s.transform, 0, 10, typeof(BoxCollider2D));

		PlayerTouchController touch = TouchController();
		// The ship starts at y -6, the same point as the pather made below. Its body is left
		// dynamic and its collider is not a trigger.
		GameObject ship = Put("Ship", null, 0, -6, typeof(Rigidbody2D), typeof(PlayerBoatMovement));
		ship.tag = "Ship";
		ship.AddComponent<CircleCollider2D>();
		PlayerBoatMovement pbm = ship.GetComponent<PlayerBoatMovement>();
		FadeMeInOut shadow = Put("BoatShadow", ship.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		PlayerPathController pather = Put("PlayerPather", null, 0, -6, typeof(TrailRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D)).AddComponent<PlayerPathController>();
		// Kinematic, so physics forces do not move the pather.
		pather.GetComponent<Rigidbody2D>().isKinematic = true;
		// The analytics view is named after the loaded level.
		new GameObject("Analytics", typeof(GoogleAnalyticsV3)).AddComponent<SendAnalyticsViewOnStart>().viewStr = Application.loadedLevelName;
		Add<SessionDataManager>("SessionDataManager");
		Add<ObjectPooling>("ObjectPooling");
		Add<UIController>("UI");
		new GameObject("WinCon").AddComponent<WinConController>().scoreText = Label("Coins", null);
		Sounds();
		WaterWaveController water = Put("Water", null, 0, 0, typeof(SpriteRenderer)).AddComponent<WaterWaveController>();
		water.waveParticle = Engine.Prefab(new GameObject("Wave", typeof(SpriteRenderer), typeof(WaveController)));
		water.waveNum = 2;

		PlayerController bi = Indicator(0);

		InLevelClaude claude = new GameObject("Claude").AddComponent<InLevelClaude>();
		claude.claude = Put("ClaudeAnim", claude.transform, 0, 0, typeof(Animator)).AddComponent<AnimatorTriggerer>();
		// The pairs give three waypoints: (-8, 7), (-3, 6), (0, 5). The game waypoints are (0, 5),
		// (2, 3), (0, 1).
		claude.waypoints = Points(claude.transform, -8, 7, -3, 6, 0, 5);
		claude.gameWaypoints = Points(claude.transform, 0, 5, 2, 3, 0, 1);
		claude.boat = ship.transform;
		CloudsScroller clouds = new GameObject("Clouds").AddComponent<CloudsScroller>();
		// Two cloud points, at (-3, 17) and (3, 17).
		clouds.clouds = Points(clouds.transform, -3, 17, 3, 17);

		Transform ui = new GameObject("GameUI").transform;
		DistanceCounter dc = new GameObject("DistanceCounter").AddComponent<DistanceCounter>();
		dc.scoreText = Label("Distance", ui); dc.boat = ship.transform;
		Transform start = new GameObject("StartScreen").transform;
		ScrollPanelBase topScore = Put("TopScore", start, 0, 6, typeof(ScrollPanelBase)).GetComponent<ScrollPanelBase>();
		topScore.startNotIn = false;
		LastBestLine best = new GameObject("LastBestLine").AddComponent<LastBestLine>();
		best.distCounter = dc; best.startText = Label("BestText", topScore.transform); best.lastBestText = Label("LastBestText", best.transform);
		best.highlight = Put("Highlight", best.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		best.particles = best.gameObject.AddComponent<ParticleSystem>();
		// The finish line is a trigger strip at y 12, 10.8 wide and 0.5 tall.
		FinishLine finish = Trigger<BoxCollider2D>(Put("FinishLine", null, 0, 12, typeof(FinishLine))).GetComponent<FinishLine>();
		finish.GetComponent<BoxCollider2D>().size = new Vector2(10.8f, 0.5f);
		finish.scoreText = Label("FinishScore", finish.transform);
		new GameObject("CoinBar", typeof(CoinBar)).GetComponent<CoinBar>().firstCoin = Put("Coin", ui, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

		// The module gets the same spawner s, so the boards it drives come from the entry point's
		// pools.
		ModuleFinishLine_Ex module = new GameObject("ModuleFinishLine").AddComponent<ModuleFinishLine_Ex>();
		module.infiniteRunnerMode = true;
		module.obstacleSpawner = s; module.boat = pbm; module.pather = pather; module.finishLine = finish;
		module.textScoreTop = Label("ScoreTop", ui).gameObject.AddComponent<NumberRunner>();
		module.textScore = Label("Score", ui); module.textMultiplier = Label("Multiplier", ui);
		module.claudeControl = claude; module.cloudScroller = clouds; module.distanceCounter = dc; module.lastBestLine = best;

		// The breath controller takes this object's FadeMeInOut as its end screen.
		NewEndScreen end = new GameObject("EndScreen", typeof(FadeMeInOut)).AddComponent<NewEndScreen>();
		end.elements = new GameObject("Elements");
		// Passing false keeps Elements at its local origin under the end screen.
		end.elements.transform.SetParent(end.transform, false);
		end.dist = Wave("Dist", end.elements); end.top = Wave("Top", end.elements); end.coins = Wave("CoinsWon", end.elements); end.tip = Wave("Tip", end.elements);
		end.finishLine = finish.gameObject; end.inLvlClaude = claude;

		LvlExhaleCombinationBController lcbc = new GameObject("BreathController").AddComponent<LvlExhaleCombinationBController>();
		// The controller does not start on its own. GameStarter holds a reference to it, assigned
		// below.
		lcbc.autoStart = false;
		// The finish-line module is the only game module in this run.
		lcbc.gameModules = new ModuleBase[] { module };
		lcbc.touchController = touch; lcbc.pdc = Add<PlayerDamagerController>("PlayerDamager");
		lcbc.playerBoat = ship; lcbc.playerPather = pather; lcbc.breathIndicator = bi; lcbc.endScreen = end.GetComponent<FadeMeInOut>();
		lcbc.BIBG = Put("BreathIndicatorBG", bi.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		lcbc.guitText = Put("BreathDebug", null, 0, 0, typeof(GUIText)).GetComponent<GUIText>();
		lcbc.countdownText = Label("Countdown", ui);
		// The rating rings are ordered Perfect, Great, Good.
		lcbc.perfectFeedbackRings = new[] { Ring("Perfect"), Ring("Great"), Ring("Good") };
		ActivateOnState aos = Add<ActivateOnState>("ShowDistance");
		// Ties the distance label to the START state and disables it at start.
		aos.state = BreathController.GameStates.START; aos.GOs = new[] { dc.scoreText.gameObject }; aos.disableGOsOnStart = true;

		GameStarter gs = new GameObject("GameStarter").AddComponent<GameStarter>();
		gs.stuffToScrollIn = ui; gs.stuffToScrollOut = start;
		// Content scrolls between y 20 and y -20.
		gs.scrollFrom = new Vector3(0, 20, 0); gs.scrollTo = new Vector3(0, -20, 0);
		// The Play pickup is a trigger of radius 0.8 at y 1 on the start screen. It moves out with
		// the start screen.
		gs.playPickup = Trigger<CircleCollider2D>(Put("PlayPickup", start, 0, 1, typeof(PlayPickup))).GetComponent<PlayPickup>();
		gs.playPickup.GetComponent<CircleCollider2D>().radius = 0.8f;
		gs.playPickup.fmio = Put("PlayIcon", gs.playPickup.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		gs.playPickup.fmioOuter = Put("PlayRing", gs.playPickup.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		gs.playPickup.gs = gs;
		gs.playRing = gs.playPickup.fmioOuter.transform;
		gs.lcbc = lcbc; gs.claude = claude; gs.pbm = pbm; gs.cloudScroller = clouds; gs.boatShadow = shadow; gs.topScore = topScore;
		gs.bigPlayImg = Put("BigPlay", start, 0, 1, typeof(SpriteRenderer));
		// Created inactive, like the big image below.
		gs.bigPlayImg.SetActive(false);
		gs.biFMIO = Put("BigImage", null, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		gs.biFMIO.gameObject.SetActive(false);
		gs.beach = Put("Beach", start, 0, -8, typeof(SpriteRenderer));
		gs.swipeFingerUp = Put("SwipeFingerUp", start, 0, -3, typeof(SpriteRenderer));
		gs.starterArrow = Add<StarterArrow>("StarterArrow");
	}

	// ---- Level_Infinite helpers ----

	/// <summary>A new object at local (x, y) under parent, holding the given components.</summary>
	static GameObject Put(string name, Transform parent, float x, float y, params Type[] types) {
		// The GameObject constructor adds every listed component at creation.
		GameObject go = new GameObject(name, types);
		// Passing false keeps the local position. With no parent, the local position set next is
		// the world position.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>Gives go a trigger collider of type T.</summary>
	static T Trigger<T>(GameObject go) where T : Collider2D {
		T c = go.AddComponent<T>();
		c.isTrigger = true;
		return c;
	}

	static Text Label(string name, Transform parent) { return Put(name, parent, 0, 0, typeof(Text)).GetComponent<Text>(); }

	/// <summary>Empty objects under parent at the (x, y) pairs given, e.g. waypoints.</summary>
	static Transform[] Points(Transform parent, params float[] xy) {
		// Integer division drops an odd trailing value, so five values give two points. For
		// example, (-3, 17, 3, 17) gives Point0 at (-3, 17) and Point1 at (3, 17).
		Transform[] t = new Transform[xy.Length / 2];
		for (int i = 0; i < t.Length; i++) t[i] = Put("Point" + i, parent, xy[2 * i], xy[2 * i + 1]).transform;
		return t;
	}

	/// <summary>A rating label that the breath controller flashes in after a release.</summary>
	static FadeMeInOut Ring(string rating) {
		// The label starts inactive and reads, for example, "Perfect!".
		Text t = Label(rating, null);
		t.text = rating + "!";
		t.gameObject.SetActive(false);
		return t.gameObject.AddComponent<FadeMeInOut>();
	}

	static WaveText Wave(string name, GameObject parent) { return Label(name, parent.transform).gameObject.AddComponent<WaveText>(); }

	/// <summary>The SoundManager, its coin sound and the breath sounds it loads from Resources/Prefabs/Sounds.</summary>
	static void Sounds() {
		SoundManager sm = Put("SoundManager", null, 0, 0, typeof(AudioSource)).AddComponent<SoundManager>();
		// The one AudioSource on this object plays the inhale and exhale sounds.
		sm.inhaleExhaleSource = sm.GetComponent<AudioSource>();
		// Each sound is a prefab whose SoundGO has the id and an AudioClip named after it.
		Func<string, SoundGO> sound = id => {
			SoundGO s = Engine.Prefab(new GameObject(id, typeof(SoundGO))).GetComponent<SoundGO>();
			s.id = id;
			s.audioClip = new AudioClip { name = id };
			return s;
		};
		// coinBig and the only entry in coinSounds are the same object.
		sm.coinSounds = new[] { sm.coinBig = sound("Coin") };
		// Inhale and Exhale are registered only when loading Prefabs/Sounds finds no GameObjects.
		if (Resources.LoadAll<GameObject>("Prefabs/Sounds").Length == 0) {
			Engine.AddResource("Prefabs/Sounds", sound("Inhale").gameObject);
			Engine.AddResource("Prefabs/Sounds", sound("Exhale").gameObject);
		}
	}
}

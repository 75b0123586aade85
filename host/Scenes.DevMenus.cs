using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens for developers and testers: the dev menu with its scene selection (in Level_Infinite, where the
/// game boots), the reset buttons (in LevelSelect), and DevLevel, a small finish-line level that carries the
/// prototype tuning menu, the breathing-rate screen and the session statistics.
/// </summary>
public static partial class Scenes {
	/// <summary>DebugMenuController: Menu opens its one option, the selection of the build's scenes.</summary>
	static void DevMenu() {
		DebugMenuController menu = new GameObject("DebugMenu").AddComponent<DebugMenuController>();
		LoadScenesDOController scenes = Add<LoadScenesDOController>("SceneSelection", menu.transform);
		scenes.scenes = Array.ConvertAll(Names, n => new LoadScenesDOController.SceneSel { id = n });
		menu.options = new BaseDOController[] { scenes };
	}

	/// <summary>ResetAndRestart's buttons: Reset&amp;Restart, AddStars, UpdaterTest.</summary>
	static void ResetMenu() {
		Add<ResetAndRestart>("ResetAndRestart");
	}

	/// <summary>
	/// A finish-line level (the breath controller with one ModuleFinishLine, the boat, a fixed-order board spawner, the sounds)
	/// that keeps the session data, under the prototype menu, the breathing-rate screen and the session statistics.
	/// </summary>
	static void DevLevel() {
		PlayerTouchController touch = TouchController();
		GameObject ship = new GameObject("Ship", typeof(Rigidbody2D), typeof(CircleCollider2D));
		ship.tag = "Ship";
		ship.transform.position = new Vector3(0, -6, 0);
		ship.GetComponent<Rigidbody2D>().isKinematic = true;
		PlayerBoatMovement boat = ship.AddComponent<PlayerBoatMovement>();
		PlayerPathController pather = new GameObject("PlayerPather", typeof(TrailRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D)).AddComponent<PlayerPathController>();
		PrefabSpawner spawner = new GameObject("Spawner").AddComponent<PrefabSpawner>();
		spawner.randomPrefab = false;
		spawner.spawnNumWeightPool = new[] { 0f, 1f };
		spawner.prefabs = Array.ConvertAll(new[] { "Board_A", "Board_B", "Board_C" }, n => Engine.Prefab(new GameObject(n, typeof(BoardData), typeof(Despawner))));
		Child(spawner, "SpawnArea", typeof(BoxCollider2D)).transform.localPosition = new Vector3(0, 10, 0);
		PlayerController bi = Indicator(0);

		ModuleFinishLine module = new GameObject("ModuleFinishLine").AddComponent<ModuleFinishLine>();
		module.boat = boat; module.pather = pather; module.obstacleSpawner = spawner;
		module.routeMarker = new GameObject("RouteMarker", typeof(TrailRenderer)).AddComponent<RouteMarker>();
		module.textScore = Add<Text>("Score"); module.textMultiplier = Add<Text>("Multiplier");
		module.textScoreTop = Child(module.textScore, "ScoreTop", typeof(Text), typeof(NumberRunner)).GetComponent<NumberRunner>();

		LvlExhaleCombinationBController level = new GameObject("Level").AddComponent<LvlExhaleCombinationBController>();
		level.gameModules = new ModuleBase[] { module };
		level.touchController = touch; level.playerBoat = ship; level.playerPather = pather; level.breathIndicator = bi;
		level.pdc = new GameObject("PlayerDamager", typeof(BoxCollider2D)).AddComponent<PlayerDamagerController>();
		level.guitText = Add<GUIText>("BreathDebug");
		level.perfectFeedbackRings = new FadeMeInOut[0];
		level.endScreen = Art<FadeMeInOut>("EndScreen"); level.BIBG = Art<FadeMeInOut>("BIBG", bi.transform);
		Add<SessionDataManager>("SessionDataManager");
		Sounds();

		PrototypeMenu proto = new GameObject("PrototypeMenu").AddComponent<PrototypeMenu>();
		proto.boat = boat; proto.module = module; proto.spawner = spawner;

		Add<SetBpmController>("BreathingRate").dbc = Bubble("RateBubble");
		BPMDisplayer bpm = Add<BPMDisplayer>("BPM");
		bpm.text = bpm.gameObject.AddComponent<Text>();
		bpm.doUpdate = true;
		Add<SessionDataProccess>("SessionData").dbc = Bubble("StatsBubble");
	}
}

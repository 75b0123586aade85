using System.Reflection;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// Level_Infinite's first launch and practice mode, around the run that InfiniteRun built: NewNewFirstLoad's tutorial
	/// (the guide's bubble, a demonstrated breath, one board with a rock in the boat's lane, TutorialFingerHold's finger
	/// showing the flick), and the practice panel with PracticeModeStarter's dialog and ModulePracticeMode, the breath
	/// controller's module 1, over boards whose PracticeCoinSpawner lays the coins.
	/// </summary>
	static void Onboarding() {
		LvlCombinationBController lcbc = Object.FindObjectOfType<LvlCombinationBController>();
		ModuleFinishLine_Ex run = (ModuleFinishLine_Ex)lcbc.gameModules[0];
		DialogBubbleController bubble = Bubble("DialogBubble");
		bubble.transform.SetParent(run.claudeControl.transform, false);

		ModulePracticeMode practice = new GameObject("ModulePracticeMode").AddComponent<ModulePracticeMode>();
		foreach (FieldInfo f in typeof(ModuleFinishLine_Ex).GetFields(BindingFlags.Instance | BindingFlags.Public)) f.SetValue(practice, f.GetValue(run));
		practice.distanceCounter = null; practice.lastBestLine = null;
		practice.obstacleSpawner = new GameObject("PracticeSpawner").AddComponent<PrefabSpawner>();
		practice.obstacleSpawner.prefabs = new[] { PracticeBoard("Practice_A") };
		practice.obstacleSpawner.spawnNumWeightPool = new[] { 0f, 1f };
		Put("SpawnArea", practice.obstacleSpawner.transform, 0, 10, typeof(BoxCollider2D));
		lcbc.gameModules = new ModuleBase[] { run, practice };

		GameStarter gs = Object.FindObjectOfType<GameStarter>();
		gs.practiceModeStarter = New<PracticeModeStarter>("PracticeModeStarter", false);
		gs.practiceModeStarter.lcbc = lcbc; gs.practiceModeStarter.claude = run.claudeControl; gs.practiceModeStarter.dbc = bubble;
		gs.practiceMode = new GameObject("PracticePanel").AddComponent<ScrollPanelBase>();

		NewNewFirstLoad first = new GameObject("FirstLoad").AddComponent<NewNewFirstLoad>();
		first.dialogBubble = bubble; first.cloudGuy = run.claudeControl.claude; first.BIBG = lcbc.BIBG; first.countdownText = lcbc.countdownText;
		first.menuBtn = new GameObject("MenuButton").AddComponent<ScrollPanelBase>();
		first.menuBtn.startNotIn = false;
		TutorialFingerHold finger = Art<TutorialFingerHold>("TutorialFinger");
		finger.fingerSR = finger.GetComponent<SpriteRenderer>(); finger.finger = finger.GetComponent<FadeMeInOut>();
		finger.trail = finger.gameObject.AddComponent<TrailRenderer>(); finger.fingerSprites = Frames(2);
		finger.waypoints = Points(new GameObject("FingerPath").transform, 0, -7, 3, -7);
		finger.gameObject.SetActive(false);
		first.tutorialFinger = finger.gameObject;
		GameObject board = new GameObject("TutorialBoard", typeof(Rigidbody2D), typeof(Despawner));
		board.GetComponent<Rigidbody2D>().isKinematic = true;
		board.AddComponent<BoardSplineMover>().waypoints = Points(board.transform, 0, 0, 0, 12);
		Trigger<BoxCollider2D>(Put("Rock", board.transform, 0, 0, typeof(ObstacleController)));
		first.prefab = Engine.Prefab(board);
		FillArt(first, first.transform);
		Fill(first);
	}

	/// <summary>A practice board: no obstacles; its PracticeCoinSpawner places this breath's coins in the boat's lane, each appearing during the exhale.</summary>
	static GameObject PracticeBoard(string name) {
		GameObject b = BoardRoot(name);
		PracticeCoinSpawner coins = Put("CoinSpawner", b.transform, 0, 0, typeof(PracticeCoinSpawner)).GetComponent<PracticeCoinSpawner>();
		Put("CoinArea", coins.transform, 0, 7.5f, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 3f);
		GameObject coin = new GameObject("Coin", typeof(SimplePickup));
		Trigger<CircleCollider2D>(coin).radius = 0.4f;
		GameObject template = new GameObject("CoinTemplate", typeof(TemplatePrefabReplacer));
		template.GetComponent<TemplatePrefabReplacer>().prefab = Engine.Prefab(coin);
		coins.prefabs = new[] { Engine.Prefab(template) };
		return Engine.Prefab(b);
	}
}

using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	static void SailRepair() { SailRepairScene(); }

	/// <summary>The older variant: the same scene with SailRepairController_old (press to inhale) in SailRepairController's place.</summary>
	static void SailRepair_old() {
		SailRepairController c = SailRepairScene();
		SailRepairController_old old = c.gameObject.AddComponent<SailRepairController_old>();
		foreach (FieldInfo f in typeof(SailRepairController_old).GetFields(BindingFlags.Instance | BindingFlags.Public))
			f.SetValue(old, typeof(SailRepairController).GetField(f.Name).GetValue(c));
		Object.DestroyImmediate(c);
	}

	static SailRepairController SailRepairScene() {
		PlayerTouchController touch = TouchController();
		Transform ui = UI("Tap", "PressHold");
		new GameObject("WinCon").AddComponent<WinConController>();
		Dialog("StartDialog", 3, ui);
		PlayerController indicator = Indicator(-5);
		PlayerPathController ppc = PlayerPath();
		OrbAbsorber absorber = Absorber(indicator.transform.position);
		ShipGlowController ship = Ship(new Vector3(0, 7, 0));
		OrbSpawnerController spawner = OrbSpawner(OrbPrefab("Orb"), ship.target, new Vector3(0, 1, 0), new Vector2(7, 4));
		ExhaleScore(ui);
		EndScreen(ui);

		GameObject go = new GameObject("SailRepair", typeof(GUIText));
		SailRepairController c = go.AddComponent<SailRepairController>();
		c.guiText = go.GetComponent<GUIText>();
		c.touchController = touch;
		c.breathIndicator = indicator;
		c.ppc = ppc;
		c.orbAbsorber = absorber;
		c.orbSpawner = spawner;
		c.shipGO = ship;
		c.playerGlow = Glow(absorber.transform);
		c.playerCircle = Fade("PlayerCircle", indicator.transform);
		c.perfectFeedbackRings = new[] { Fade("PerfectRing", indicator.transform), Fade("GreatRing", indicator.transform), Fade("GoodRing", indicator.transform) };
		foreach (FadeMeInOut ring in c.perfectFeedbackRings) ring.gameObject.AddComponent<ScalePulser>();
		c.promptReleaseGO = Fade("PromptRelease", ui);
		c.promptHoldBreath = Fade("PromptHoldBreath", ui);
		c.firstTap1 = Fade("FirstTap1", ui);
		c.firstTap2 = Fade("FirstTap2", ui);
		c.breatheIn = Floaty("BreatheIn", ui);
		c.breatheOut = Floaty("BreatheOut", ui);
		c.fingerAnimatic = new GameObject("FingerAnimatic");
		c.fingerAnimatic.SetActive(false);
		c.fingerTap = new GameObject("FingerTap", typeof(Animator)).AddComponent<AnimatorTriggerer>();
		c.hudBar = new GameObject("HUDBar");
		c.timerController = Timer(ui);
		return c;
	}

	/// <summary>An orb prefab: a blank sprite with a trigger circle and an OrbController.</summary>
	static GameObject OrbPrefab(string name) {
		GameObject orb = new GameObject(name, typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D));
		orb.GetComponent<CircleCollider2D>().isTrigger = true;
		orb.AddComponent<OrbController>().boxCollider2d = orb.GetComponent<CircleCollider2D>();
		return Engine.Prefab(orb);
	}

	/// <summary>The spawner of that orb prefab in one spawn area, shipping collected orbs to the ship.</summary>
	static OrbSpawnerController OrbSpawner(GameObject orb, GameObject ship, Vector3 areaCentre, Vector2 areaSize) {
		OrbSpawnerController s = new GameObject("OrbSpawner").AddComponent<OrbSpawnerController>();
		s.orbPrefabs = new[] { new OrbSpawnerController.PickUpChances { prefab = orb, weight = 1 } };
		s.targetShip = ship;
		s.spawnAreas = new[] { Area(s, areaCentre, areaSize) };
		return s;
	}

	/// <summary>A spawn area of a spawner: a disabled box, centred there, of that size.</summary>
	static BoxCollider2D Area(Component spawner, Vector3 centre, Vector2 size) {
		BoxCollider2D area = new GameObject("SpawnArea").AddComponent<BoxCollider2D>();
		area.transform.position = centre;
		area.size = size;
		area.enabled = false;
		area.transform.SetParent(spawner.transform, true);
		return area;
	}

	/// <summary>The path the finger draws: a trail on a kinematic body with a circle.</summary>
	static PlayerPathController PlayerPath() {
		PlayerPathController ppc = new GameObject("PlayerPath", typeof(TrailRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D)).AddComponent<PlayerPathController>();
		ppc.GetComponent<Rigidbody2D>().isKinematic = true;
		return ppc;
	}

	/// <summary>The glow that turns on the absorber while it takes orbs.</summary>
	static FadeMeInOut Glow(Transform absorber) {
		FadeMeInOut glow = Fade("PlayerGlow", absorber);
		glow.gameObject.AddComponent<RotaterController>();
		glow.gameObject.AddComponent<Animator>();
		return glow;
	}

	/// <summary>The glow that absorbs orbs: a "Player"-tagged trigger circle, resting at rest.</summary>
	static OrbAbsorber Absorber(Vector3 rest) {
		OrbAbsorber a = new GameObject("OrbAbsorber", typeof(Rigidbody2D)).AddComponent<OrbAbsorber>();
		a.GetComponent<Rigidbody2D>().isKinematic = true;
		a.transform.position = a.restPosition = rest;
		CircleCollider2D toucher = new GameObject("OrbToucher").AddComponent<CircleCollider2D>();
		toucher.tag = "Player";
		toucher.isTrigger = true;
		toucher.radius = 1f;
		toucher.transform.SetParent(a.transform, false);
		a.orbToucher = toucher;
		return a;
	}

	/// <summary>The ship: a "Ship"-tagged target that shipped orbs fly to, and the sail that glows.</summary>
	static ShipGlowController Ship(Vector3 at) {
		ShipGlowController s = new GameObject("Ship").AddComponent<ShipGlowController>();
		s.transform.position = at;
		s.target = new GameObject("ShipTarget", typeof(Rigidbody2D), typeof(BoxCollider2D));
		s.target.tag = "Ship";
		s.target.GetComponent<Rigidbody2D>().isKinematic = true;
		s.target.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
		s.target.transform.SetParent(s.transform, false);
		s.sail = new GameObject("Sail").AddComponent<SpriteRenderer>();
		s.sail.transform.SetParent(s.transform, false);
		return s;
	}

	static FloatySprite Floaty(string name, Transform parent) {
		GameObject go = Fade(name, parent).gameObject;
		go.AddComponent<Animator>();
		return go.AddComponent<FloatySprite>();
	}

	/// <summary>The play timer, m m : s s, on digit sprites named "0" to "9".</summary>
	static TimerController Timer(Transform parent) {
		TimerController t = new GameObject("Timer").AddComponent<TimerController>();
		t.transform.SetParent(parent, false);
		Sprite[] frames = Frames(10);
		VariableFrameAnim[] digits = new VariableFrameAnim[4];
		for (int i = 0; i < 4; i++) {
			digits[i] = new GameObject("Digit" + i, typeof(SpriteRenderer)).AddComponent<VariableFrameAnim>();
			digits[i].frames = frames;
			digits[i].transform.SetParent(t.transform, false);
		}
		t.tenMin = digits[0]; t.oneMin = digits[1]; t.tenSec = digits[2]; t.oneSec = digits[3];
		return t;
	}

	/// <summary>A number that counts (NumberRunner) on a blank fading Text that pulses.</summary>
	static NumberRunner Number(string name, Transform parent, bool shown) {
		GameObject go = Fade(name, parent, shown).gameObject;
		go.AddComponent<ScalePulser>();
		return go.AddComponent<NumberRunner>();
	}

	/// <summary>A bar of coins grown from one blank coin.</summary>
	static CoinBar Bar(string name, Transform parent) {
		CoinBar b = new GameObject(name).AddComponent<CoinBar>();
		b.transform.SetParent(parent, false);
		b.firstCoin = new GameObject("Coin", typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<SpriteRenderer>();
		b.firstCoin.transform.SetParent(b.transform, false);
		return b;
	}

	/// <summary>The score of each exhale: the orbs, the ring points and the multiplier, then the total.</summary>
	static void ExhaleScore(Transform ui) {
		ExhaleScoreScreen e = new GameObject("ExhaleScoreScreen").AddComponent<ExhaleScoreScreen>();
		e.transform.SetParent(ui, false);
		e.scoreBar = Bar("ExhaleBar", e.transform);
		e.scoreText = Number("ExhaleScore", e.transform, false);
		e.scoreTop = Number("TotalScore", ui, true);
		e.fadeInElements = new[] { e.scoreText.GetComponent<FadeMeInOut>() };
		e.missedFMIO = Fade("Missed", e.transform);
		e.multiplierFxPrefab = Engine.Prefab(new GameObject("MultiplierFx", typeof(Text)));
		e.perfectFeedbackText = new AnimatorTriggerer[3];
		for (int i = 0; i < 3; i++) e.perfectFeedbackText[i] = new GameObject("FeedbackText" + (i + 1), typeof(Animator)).AddComponent<AnimatorTriggerer>();
		Fill(e);
	}

	/// <summary>The end of the game: the score, the stars earned and the replay (EndYes) and go-on (EndNo) choices.</summary>
	static void EndScreen(Transform ui) {
		EndGameScreen e = new GameObject("EndGameScreen").AddComponent<EndGameScreen>();
		e.transform.SetParent(ui, false);
		FadeMeInOut panel = Fade("EndPanel", e.transform);
		e.fadeInElements = new[] { panel };
		e.coinBar = Bar("EndBar", e.transform);
		e.scoreText = Number("EndScore", panel.transform, true);
		e.starSprite = new Sprite { name = "Star" };
		e.starSpriteGOs = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) {
			e.starSpriteGOs[i] = new GameObject("Star" + (i + 1)).AddComponent<SpriteRenderer>();
			e.starSpriteGOs[i].transform.SetParent(panel.transform, false);
		}
		e.endElements = new[] { Fade("EndYes", e.transform), Fade("EndNo", e.transform) };
	}
}

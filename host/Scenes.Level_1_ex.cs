/*
 * Builds the tutorial level from code. The breath indicator, the boat, the damager with its pather
 * and the finish coin are each made once and then handed to both the tutorial module and the level
 * controller. The TutorialLevelController is wired on top and shares the indicator's backdrop, the
 * inhale clouds and the countdown with them. The level controller is built with autoStart off and
 * is given to the tutorial as mainCon.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>The tutorial level: the guide's demonstrated breath, then one real exhale that has to reach the finish coin.</summary>
	static void Level_1_ex() {
		// The same touch controller is passed to the level controller below.
		PlayerTouchController touch = TouchController();
		Add<Button>("Tap", Add<UIController>("UI").transform);
		SoundGO coin = Add<SoundGO>("CoinSound");
		coin.id = "Coin";
		coin.audioClip = new AudioClip { name = "coin" };
		Add<SoundManager>("SoundManager").coinSounds = new[] { coin };
		new GameObject("WinCon").AddComponent<WinConController>();

		// The two circles exist only as references on the indicator.
		BICircleController inner = Add<BICircleController>("InnerCircle"), outer = Add<BICircleController>("OuterCircle");
		PlayerController indicator = Add<PlayerController>("BreathIndicator");
		indicator.innerCircle = inner;
		indicator.outerCircle = outer;
		// The one BIBG object goes to both the level controller and the tutorial, so they act on a
		// shared backdrop.
		FadeMeInOut bibg = Sprite<FadeMeInOut>("BIBG");

		// The Ship tag and the kinematic body let the boat take part in collisions without physics
		// moving it.
		GameObject boatGo = new GameObject("PlayerBoat");
		boatGo.tag = "Ship";
		boatGo.AddComponent<BoxCollider2D>();
		boatGo.AddComponent<Rigidbody2D>().isKinematic = true;
		PlayerBoatMovement boat = boatGo.AddComponent<PlayerBoatMovement>();
		// Boat360Sprites draws through the boat's own SpriteRenderer, and the tutorial receives
		// this spinner rather than the movement component.
		Boat360Sprites spinner = boatGo.AddComponent<Boat360Sprites>();
		spinner.targetSR = boatGo.AddComponent<SpriteRenderer>();

		// A single damager serves both the pather and the level controller.
		PlayerDamagerController pdc = Add<PlayerDamagerController>("PlayerDamager");
		pdc.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		GameObject patherGo = new GameObject("PlayerPather", typeof(TrailRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
		PlayerPathController pather = patherGo.AddComponent<PlayerPathController>();
		pather.pdc = pdc;

		FinishLine finish = new GameObject("FinishLine").AddComponent<FinishLine>();
		BoxCollider2D coinArea = finish.gameObject.AddComponent<BoxCollider2D>();
		coinArea.isTrigger = true;
		// The trigger is 2 by 2. The score label starts at "100" to match pickupValue.
		coinArea.size = new Vector2(2f, 2f);
		finish.pickupValue = 100;
		finish.scoreText = Add<Text>("FinishScore");
		finish.scoreText.text = "100";
		finish.bigCoin = Animated("FinishBigCoin", finish.transform);

		ModuleTutorialLevel module = new GameObject("TutorialModule").AddComponent<ModuleTutorialLevel>();
		// When the module ends, it sends the player to LevelSelect.
		module.sceneOnEnd = "LevelSelect";
		module.obstacleSpawner = Add<PrefabSpawner>("ObstacleSpawner");
		module.inhaleClouds = Animated("InhaleClouds");
		module.boat = boat;
		module.pather = pather;
		module.finishLine = finish;
		module.textScoreTop = Add<NumberRunner>("ScoreTop");
		module.textScoreTop.gameObject.AddComponent<Text>();
		module.textScore = Add<Text>("Score");
		module.textMultiplier = Add<Text>("Multiplier");

		// The countdown text is a child of this object, and the tutorial receives the parent
		// object as countdownTimer.
		GameObject countdown = new GameObject("CountdownTimer");
		LvlExhaleCombinationBController main = new GameObject("LevelController").AddComponent<LvlExhaleCombinationBController>();
		// With autoStart off, the level controller does not start by itself.
		main.autoStart = false;
		main.touchController = touch;
		main.gameModules = new ModuleBase[] { module };
		main.playerBoat = boatGo;
		main.playerPather = pather;
		main.pdc = pdc;
		main.breathIndicator = indicator;
		main.BIBG = bibg;
		main.countdownText = Add<Text>("Countdown", countdown.transform);
		// The feedback rings are listed in the order perfect, great, good.
		main.perfectFeedbackRings = new[] { Sprite<FadeMeInOut>("RingPerfect"), Sprite<FadeMeInOut>("RingGreat"), Sprite<FadeMeInOut>("RingGood") };
		main.endScreen = Sprite<FadeMeInOut>("EndScreen");

		TutorialLevelController tut = new GameObject("TutorialController").AddComponent<TutorialLevelController>();
		module.tutorialLevelCon = tut;
		tut.mainCon = main;
		tut.breathIndicator = indicator;
		tut.BIBG = bibg;
		tut.boat = spinner;
		tut.countdownTimer = countdown;
		tut.claudeMovement = Animated("Claude");
		// Cloud guy and the dialog bubble are parented to Claude's animator object, so they sit
		// under it in the hierarchy.
		tut.cloudGuy = Animated("CloudGuy", tut.claudeMovement.transform);
		tut.dialogBubble = Add<DialogBubbleController>("DialogBubble", tut.claudeMovement.transform);
		tut.dialogBubble.gameObject.AddComponent<FadeMeInOut>();
		tut.dialogBubble.text = Add<Text>("DialogText", tut.dialogBubble.transform);
		tut.inhaleClouds = module.inhaleClouds;
		tut.inhaleFX = Animated("InhaleFX");
		tut.exhaleFX = Animated("ExhaleFX");
		tut.finishCoin = Animated("ExampleCoin");
		tut.exampleMovement = Animated("ExampleMovement");
		tut.fingerSpriteRenderer = Sprite<FadeMeInOut>("Finger").GetComponent<SpriteRenderer>();
		// The two finger sprites are blank and carry only their names, up first and then down.
		tut.fingerSprites = new[] { new Sprite { name = "finger_up" }, new Sprite { name = "finger_down" } };
		// Each label lists "button: method" pairs separated by " | ".
		tut.showTutorialPrompts = Prompt("ShowTutorialPrompts", "Yes: OnYes | Skip: SkipTutorial");
		tut.repeatTutorialPrompts = Prompt("RepeatTutorialPrompts", "Go: OnYes | Show me again: RepeatTutorial");
		tut.failPrompts = Prompt("FailPrompts", "Yes: RepeatTutorial | No: OnYes | Skip: SkipTutorial");
	}

	/// <summary>An AnimatorTriggerer with its Animator.</summary>
	static AnimatorTriggerer Animated(string name, Transform parent = null) {
		AnimatorTriggerer a = Add<AnimatorTriggerer>(name, parent);
		// The Animator is added alongside the triggerer on the same object.
		a.gameObject.AddComponent<Animator>();
		return a;
	}

	/// <summary>A T on a hidden object with a blank SpriteRenderer.</summary>
	static T Sprite<T>(string name) where T : Component {
		T c = Add<T>(name);
		c.gameObject.AddComponent<SpriteRenderer>();
		// The object is hidden only after its renderer has been added.
		c.gameObject.SetActive(false);
		return c;
	}

	/// <summary>A prompt panel, off at the start; its label names the buttons and the methods they call.</summary>
	static GameObject Prompt(string name, string buttons) {
		GameObject go = new GameObject(name);
		// The label is a child Text named after the panel with "Buttons" added.
		Add<Text>(name + "Buttons", go.transform).text = buttons;
		go.SetActive(false);
		return go;
	}
}

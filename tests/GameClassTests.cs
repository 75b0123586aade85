/*
 * Unit checks of single game components built by hand inside a running Level_Infinite. Helpers
 * make a tagged boat, trigger obstacles, coin bars, life bars and a score screen. Those that need
 * fields set before they wake are created inactive, filled and then activated. Each test advances
 * time with Run and asserts on health, alpha, scale or text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameClassTests {
	static Player Level() {
		Player player = new Player();
		player.Start("Level_Infinite");
		return player;
	}

	static PlayerBoatMovement Boat() {
		GameObject go = new GameObject("Boat", typeof(BoxCollider2D), typeof(Rigidbody2D));
		// The Ship tag is set before PlayerBoatMovement is added.
		go.tag = "Ship";
		return go.AddComponent<PlayerBoatMovement>();
	}

	static ObstacleController Obstacle(bool aboveWater = true, bool underWater = true) {
		GameObject go = new GameObject("Rock", typeof(BoxCollider2D));
		// Trigger colliders, so the obstacle registers an overlap with the boat rather than
		// blocking it.
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		ObstacleController oc = go.AddComponent<ObstacleController>();
		oc.aboveWater = aboveWater;
		oc.underWater = underWater;
		return oc;
	}

	/// <summary>A coin bar of blank coins; its first coin is set before it wakes, as the scene file's would be.</summary>
	static CoinBar Coins(string name) {
		GameObject go = new GameObject(name);
		// Unity defers Awake on an inactive object until it is activated, so firstCoin is in place
		// when the bar wakes.
		go.SetActive(false);
		CoinBar bar = go.AddComponent<CoinBar>();
		bar.firstCoin = new GameObject("Coin", typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<SpriteRenderer>();
		bar.firstCoin.transform.SetParent(go.transform, false);
		go.SetActive(true);
		return bar;
	}

	static Lifebar Bar(string name) {
		Lifebar bar = new GameObject(name).AddComponent<Lifebar>();
		// The fill object's localScale.x is read later as the bar's filled fraction.
		bar.bar = new GameObject(name + "Fill");
		return bar;
	}

	/// <summary>The score screen between breaths, its parts set before it wakes (and hides itself).</summary>
	static InterbreathScoreScreen ScoreScreen() {
		GameObject go = new GameObject("ScoreScreen");
		// Created inactive for the same reason as the coin bar, so every part is assigned before
		// the screen wakes.
		go.SetActive(false);
		InterbreathScoreScreen screen = go.AddComponent<InterbreathScoreScreen>();
		screen.scrollGO = new GameObject("Scroll"); screen.bgGO = new GameObject("BG"); screen.bgMask = new GameObject("Mask"); screen.XFill = new GameObject("XFill");
		screen.bar1 = Bar("Bar1"); screen.bar2 = Bar("Bar2");
		screen.milesText = new GameObject("Miles").AddComponent<Text>();
		screen.coinBar = Coins("CoinBar"); screen.coinBarBG = Coins("CoinBarBG");
		go.SetActive(true);
		return screen;
	}

	[Fact]
	public void TheScoreScreenCountsTheCoinMilesOnFromTheGemMilesAndSpillsWhatPassesTheFirstBarIntoTheSecond() {
		Player player = Level();
		InterbreathScoreScreen screen = ScoreScreen();
		player.Run(0.1f);
		// One gem fills a third of the first bar and reads +13 miles; 9 coins of 10 add up to 9 miles and 0.9 of a bar.
		InterbreathScoreScreen.S_InitScoreScreen(3f, 1, 9, 10);
		player.Run(1.6f);
		// At 1.7 s the count shows the gem's +13 miles.
		Assert.Equal("+13 miles", screen.milesText.text);
		player.Run(1.5f);
		Assert.False(screen.gameObject.activeSelf);
		Assert.Equal(1f, screen.bar1.bar.transform.localScale.x);
		Assert.Equal("+21 miles", screen.milesText.text);
		// At 3.2 s the screen has closed with the first bar full and the part beyond it, about
		// 0.22, in the second.
		Assert.Equal(0.22f, screen.bar2.bar.transform.localScale.x, 2);
	}

	[Fact]
	public void ANumberRunWithNoTimeShowsItsTargetOnTheNextFrame() {
		Player player = Level();
		player.Run(0.1f);
		NumberRunner top = GameObject.Find("ScoreTop").GetComponent<NumberRunner>();
		// A time of 0 is expected to show 250 by the next 0.1 s step.
		top.RunNum(250, 0f);
		player.Run(0.1f);
		Assert.Equal("250", top.GetComponent<Text>().text);
	}

	[Fact]
	public void AnObstacleHitsTheBoatOnceThenTheBoatIsInvulnerableForASecond() {
		Player player = Level();
		PlayerBoatMovement boat = Boat();
		Obstacle();
		player.Run(0.2f);
		// The first obstacle takes a life within 0.2 s, and the static s_health matches the boat's
		// own.
		Assert.Equal(2, boat.GetHealth());
		Assert.Equal(2, PlayerBoatMovement.s_health);
		Obstacle();
		player.Run(0.5f);
		// A second obstacle during the invulnerable second does nothing at 0.7 s; by 1.4 s it has
		// taken the next life.
		Assert.Equal(2, boat.GetHealth());
		player.Run(0.7f);
		Assert.Equal(1, boat.GetHealth());
	}

	[Fact]
	public void UnderwaterTheBoatPassesAboveWaterObstacles() {
		Player player = Level();
		PlayerBoatMovement boat = Boat();
		player.Run(0.1f);
		boat.SetBoatUnderwater(true);
		Obstacle(aboveWater: true, underWater: false);
		player.Run(0.3f);
		Assert.True(boat.IsUnderwater());
		// Underwater, the above-water-only rock leaves health at 3; ResetStatus surfaces the boat
		// and the same rock then hits.
		Assert.Equal(3, boat.GetHealth());
		boat.ResetStatus();
		player.Run(0.3f);
		Assert.Equal(2, boat.GetHealth());
	}

	[Fact]
	public void AShieldRefusesHitsAndASunkBoatTakesNoMoreUntilHealthIsReset() {
		Player player = Level();
		PlayerBoatMovement boat = Boat();
		player.Run(0.1f);
		boat.SetBoatInvul(true);
		// PingObstacle returns false when the hit is refused; here the shield refuses it.
		Assert.False(boat.PingObstacle(-1));
		boat.SetBoatInvul(false);
		// With the shield off, PingObstacle(3) takes the boat from 3 to 0.
		Assert.True(boat.PingObstacle(3));
		Assert.Equal(0, boat.GetHealth());
		player.Run(1.5f);
		Assert.False(boat.PingObstacle(-1));
		boat.AddHealth(1);
		// A sunk boat refuses hits and AddHealth leaves it at 0; only ResetHealth brings back 3.
		Assert.Equal(0, boat.GetHealth());
		boat.ResetHealth();
		Assert.Equal(3, boat.GetHealth());
	}

	[Fact]
	public void BreathTimingIsRatedPerfectGreatGoodOrNone() {
		// Examples: -0.1 rates 0, 0.3 rates 1, -0.45 rates 2, and 0.5 gets -1.
		Assert.Equal(0, PerfectRingController.EvalDoPerfect(-0.1f));
		Assert.Equal(1, PerfectRingController.EvalDoPerfect(0.3f));
		Assert.Equal(2, PerfectRingController.EvalDoPerfect(-0.45f));
		Assert.Equal(-1, PerfectRingController.EvalDoPerfect(0.5f));
	}

	[Fact]
	public void TheBackKeyFadesOutAShownPromptAndThenSwitchesItOff() {
		Player player = Level();
		GameObject prompt = new GameObject("Prompt");
		// The panel carries the Image whose alpha is checked, the Button whose interactable flag
		// is checked, and the FadeMeInOut that fades both.
		GameObject panel = new GameObject("Panel", typeof(Image), typeof(Button), typeof(FadeMeInOut));
		panel.transform.SetParent(prompt.transform);
		PromptController pc = prompt.AddComponent<PromptController>();
		player.Run(0.1f);
		pc.ShowPrompt();
		player.Run(0.6f);
		Assert.Equal(1f, panel.GetComponent<Image>().color.a);
		// Do sends the key press at once, outside the timed script.
		player.Do("key Escape");
		player.Run(0.6f);
		Assert.False(pc.IsShowing());
		Assert.False(panel.GetComponent<Button>().interactable);
		// 0.6 s after the back key the panel has faded to 0 and its button is disabled.
		Assert.Equal(0f, panel.GetComponent<Image>().color.a);
		player.Run(0.6f);
		// After another 0.6 s the prompt object itself is switched off.
		Assert.False(prompt.activeSelf);
	}

	[Fact]
	public void FadeInThenFadeOutInOneFrameFlashesAndAPartialFadeStopsAtItsTarget() {
		Player player = Level();
		GameObject go = new GameObject("Flash", typeof(SpriteRenderer));
		FadeMeInOut fmio = go.AddComponent<FadeMeInOut>();
		go.SetActive(false);
		player.Run(0.1f);
		fmio.FadeIn(0.3f);
		fmio.FadeOut(0.3f);
		// FadeIn activates the object even though FadeOut is requested in the same frame.
		Assert.True(go.activeSelf);
		player.Run(0.3f);
		Assert.Equal(1f, go.GetComponent<SpriteRenderer>().color.a);
		player.Run(0.4f);
		// It first reaches full alpha, then fades to 0 and deactivates by 0.8 s.
		Assert.Equal(0f, go.GetComponent<SpriteRenderer>().color.a);
		Assert.False(go.activeSelf);
		// A fade-in with a 0.7 target stops at 0.7 alpha and still counts as faded in.
		fmio.FadeIn(0.2f, true, 0.7f);
		player.Run(0.4f);
		Assert.Equal(0.7f, go.GetComponent<SpriteRenderer>().color.a, 3);
		Assert.True(fmio.GetIsIn());
		// Reset sets alpha to 0 at once and clears the faded-in flag.
		fmio.Reset();
		Assert.Equal(0f, go.GetComponent<SpriteRenderer>().color.a);
		Assert.False(fmio.GetIsIn());
	}
}

/*
 * Checks the level-select carousel and the title scene through scripted touch input. It covers
 * panning and flicking between cards, the clamped ends, the swipe prompt, buying a locked level
 * with stars, which scene each card's buttons load, and the title tap that loads through the
 * loading scene. Helpers write input scripts in invariant culture and set the star count before
 * the scene starts. They read the current card from the controller's x position.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class LevelSelectTests {
	// The scene opens on "Level 1", the fifth of thirteen cards (the feedback card sits third), 4.26 units apart.
	const float CardWidth = 4.26f;

	static Player LevelSelect(string input, int stars) {
		Player player = new Player(input);
		// AddStars takes the difference, so asking for 5 while holding 8 adds -3.
		PlayerMetaData.AddStars(stars - PlayerMetaData.GetStars());
		player.Start("LevelSelect");
		return player;
	}

	/// <summary>A fast swipe of dx pixels at time t.</summary>
	static string Flick(float t, float dx) {
		// Flick(1.5, -200) presses at 1.5 s, moves to x 340 at 1.55 s and releases at 1.6 s.
		return string.Format(CultureInfo.InvariantCulture, "{0} press 540 960; {1} move {2} 960; {3} release;", t, t + 0.05f, 540 + dx, t + 0.1f);
	}

	/// <summary>A slow drag of dx pixels from time t, 40 pixels a tenth of a second, too slow to flick.</summary>
	static string Pan(float t, float dx) {
		string s = string.Format(CultureInfo.InvariantCulture, "{0} press 540 960;", t);
		// Only whole 40-pixel steps are used: dx = -280 gives seven moves, to x 500 down to 260,
		// and a release 0.8 s after the press; any remainder under 40 is dropped.
		int steps = (int)Mathf.Abs(dx / 40f);
		for (int i = 1; i <= steps; i++) s += string.Format(CultureInfo.InvariantCulture, " {0} move {1} 960;", t + i * 0.1f, 540 + Mathf.Sign(dx) * 40 * i);
		return s + string.Format(CultureInfo.InvariantCulture, " {0} release;", t + (steps + 1) * 0.1f);
	}

	/// <summary>
	/// Card index from the controller's offset: x = -17.04 gives 4, the opening "Level 1".
	/// </summary>
	static float Card() { return -Object.FindObjectOfType<LevelSelectController>().transform.position.x / CardWidth; }

	[Fact]
	public void PanAndFlickBrowseTheCardsUpToTheEndsAndTheSwipePromptGoesOnceSwiped() {
		string flicks = "";
		for (int i = 0; i < 8; i++) flicks += Flick(9f + 0.75f * i, -200);
		Player player = new Player(Pan(7f, -280) + flicks + Flick(15f, 200) + Pan(17f, -280));
		PlayerPrefs.SetInt("level_1_HiScore", 750);
		PlayerPrefs.SetInt("level_1_Rating", 2);
		player.Start("LevelSelect");
		// Run times add up, so the checks fall at 2, 7, 9, 14.9, 16.5, 19.5 and 22.5 s.
		player.Run(2f);
		Assert.Equal(4f, Card(), 3);
		LevelPrefabController level1 = GameObject.Find("Level 1(Clone)").GetComponent<LevelPrefabController>();
		Assert.Equal("750", level1.scoreText.text);
		Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(level1.stars, s => s.sprite == level1.starOnSprite && s.gameObject.activeSelf));
		GameObject finger = Object.FindObjectOfType<LevelSelectController>().fingerSwipeAnimatic;
		Assert.False(finger.activeSelf);
		player.Run(5f);
		// By 7 s the swipe prompt is showing; the pan from 7 s to 7.8 s hides it and moves one
		// card.
		Assert.True(finger.activeSelf);
		player.Run(2f);
		Assert.False(finger.activeSelf);
		Assert.Equal(5f, Card(), 3);
		Assert.Equal(": 10", GameObject.Find("costText").GetComponent<UnityEngine.UI.Text>().text);
		player.Run(5.9f);
		// The eight left flicks from 9 s to 14.25 s are more than the seven cards beyond card 5,
		// so the carousel stops at the last card, 12. The right flick at 15 s steps back to 11 and
		// the pan at 17 s forward again.
		Assert.Equal(12f, Card(), 3);
		player.Run(1.6f);
		Assert.Equal(11f, Card(), 3);
		player.Run(3f);
		Assert.Equal(12f, Card(), 3);
		player.Run(3f);
		Assert.False(finger.activeSelf);
	}

	[Fact]
	public void ALockedLevelIsBoughtWithEnoughStarsAndRefusedWithTooFew() {
		// Five stars against the next card's cost of 10, the ": 10" read in the test above.
		Player player = LevelSelect(Flick(1.5f, -200), 5);
		player.Run(3f);
		LevelSelectController lsc = Object.FindObjectOfType<LevelSelectController>();
		Assert.True(lsc.padlock.gameObject.activeSelf);
		Assert.False(lsc.padlockCanUnlock.activeSelf);
		player.Do("call LevelSelectController.OnBtnBuyLevel");
		Assert.Equal(5, PlayerPrefs.GetInt("pmd_starsNum", 5));
		Assert.False(LevelProgressionManager.IsLevelUnlocked("Infinite"));
		PlayerMetaData.AddStars(7);
		// Adding 7 makes 12; the purchase costs 10, leaving 2.
		player.Do("call LevelSelectController.OnBtnBuyLevel");
		Assert.Equal(2, PlayerPrefs.GetInt("pmd_starsNum"));
		Assert.Equal(1, PlayerPrefs.GetInt("level_Infinite_Locked"));
		Assert.True(lsc.padlock.GetComponent<Animator>().GetBool("Start"));
		player.Run(1f);
		Assert.Equal("2", GameObject.Find("Stars").GetComponent<UnityEngine.UI.Text>().text);
	}

	static string Play(string input, string button = "OnBtnPlay") {
		Player player = LevelSelect(input + "4.5 call LevelSelectController." + button, 0);
		// Reset first, so a true afterwards shows that the calibrate card set it.
		CalibrateController.skipTutorial = false;
		player.Run(4.6f);
		return Application.loadedLevelName;
	}

	[Fact]
	public void PlayLoadsTheCardsSceneTheCalibrateCardSkipsTheTutorialAndTheButtonsOpenTheOpening() {
		// Flicks right step back: one flick reaches card 3 (Calibrate) and three reach card 1. The
		// calibrate button loads the opening even from "Level 1".
		Assert.Equal("Level_1_ex", Play(""));
		Assert.Equal("Calibrate", Play(Flick(1.5f, 200)));
		Assert.True(CalibrateController.skipTutorial);
		Assert.Equal("NewOpening", Play(Flick(1.5f, 200) + Flick(2f, 200) + Flick(2.5f, 200)));
		Assert.Equal("NewOpening", Play("", "OnBtnCalibrate"));
	}

	static Player TapTitle(int firstTime) {
		Player player = new Player("0.5 tap 540 960");
		PlayerPrefs.SetInt("IsFirstTime", firstTime);
		player.Start("Title");
		player.Run(1f);
		Assert.True(Object.FindObjectOfType<TitleSceneLoadCaller>().GetComponent<Animator>().GetBool("Start"));
		// Called directly, as the title animation's event would; one frame shows the loading scene
		// and the next the target.
		player.Do("call TitleSceneLoadCaller.LoadScene");
		player.Run(Player.FrameTime);
		Assert.Equal("Loading", Application.loadedLevelName);
		player.Run(Player.FrameTime);
		return player;
	}

	[Fact]
	public void ATitleTapStartsItsAnimationWhoseEventLoadsThroughTheLoadingScreen() {
		// IsFirstTime 1 leads to the opening, 0 to level select.
		TapTitle(1);
		Assert.Equal("NewOpening", Application.loadedLevelName);
		TapTitle(0);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}
}

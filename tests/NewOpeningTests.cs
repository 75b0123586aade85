/*
 * Plays the opening scene with scripted taps and presses to check the breathing tutorial, the
 * three-exhale calibration with its stored inhale time and breaths-per-minute readout, the rate
 * buttons, and which scene follows. Tests jump ahead with EnterPart calls and read dialog text
 * from the scene dump or from animator flags.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NewOpeningTests {
	/// <summary>
	/// The spaces on both sides join a time before and the next entry after, so "1" + Tap gives "1
	/// tap 540 960; ".
	/// </summary>
	const string Tap = " tap 540 960; ";
	// The first calibration exhale starts 4 s (inhale and hold) after the tap at 1 s.
	const string Calibrate = "0.5 call NewOpeningController.EnterPart 4; 1" + Tap;

	static Player Play(string input, float seconds) {
		Player player = new Player(input);
		player.Start("NewOpening");
		player.Run(seconds);
		return player;
	}

	/// <summary>
	/// A missing or inactive object makes Find return null, and GetComponent then throws.
	/// </summary>
	static bool Anim(string name, string param) { return GameObject.Find(name).GetComponent<Animator>().GetBool(param); }

	[Fact]
	public void TheTutorialRefusesAShortPressAndEndsAfterOneHeldBreath() {
		// Checks fall at 3.7, 12.3, 17.5, 23.5 and 24.7 s: the 16–17 s press is too short, and the
		// 18–21 s press is held long enough.
		Player player = Play("0.5" + Tap + "1 call NewOpeningController.EnterPart 2; 1.5" + Tap + "2" + Tap + "2.5" + Tap + "3" + Tap
			+ "3.5" + Tap + "11" + Tap + "11.5" + Tap + "16 press 540 960; 17 release; 18 press 540 960; 21 release; 23.5" + Tap
			+ "24 call NewOpeningController.EnterPart 3; 24.5" + Tap, 3.7f);
		Assert.True(Anim("Opening", "Next"));
		Assert.Contains("DialogBubbleText: Inhale gently", player.Dump());
		player.Run(8.6f);
		Assert.Contains("DialogBubbleText: Take a slow and shallow breath.", player.Dump());
		player.Run(5.2f);
		Assert.Contains("DialogBubbleText: You released too soon!\nTouch & hold the screen while you breathe out.", player.Dump());
		player.Run(6f);
		Assert.Contains("DialogBubbleText: Haha! You're doing great!", player.Dump());
		// GameObject.Find gives null for a missing or inactive object, which converts to false.
		Assert.False(GameObject.Find("TutorialController"));
		player.Run(1.2f);
		Assert.Contains("DialogBubbleText: He's <b>taking a nap</b>", player.Dump());
	}

	[Fact]
	public void CalibrationTakesThreeExhalesWithTheirFeedbackAndShowsTheBpm() {
		// Exhales of 3, 3.5 and 4 s average 3.5. By the formulas asserted below, 3.5 / 1.333 is an
		// inhale of about 2.63 s, and 60 / (2.63 × 3.3333) ≈ 6.9 breaths a minute, read at 39 s.
		Player player = Play(Calibrate + "6 press 540 960; 9 release; 15 press 540 960; 18.5 release; 25 press 540 960; 29 release; 33" + Tap
			+ "34 call NewOpeningController.OnConfirm; 35" + Tap + "36" + Tap + "37" + Tap + "38 call NewOpeningController.EnterPart 5", 8.5f);
		Assert.True(Anim("cloudGuy", "Exhale") && Anim("Plant1", "Blow1") && Anim("Star1", "Leave1"));
		player.Run(24f);
		Assert.Contains("DialogBubble2Text: Woah where am I?", player.Dump());
		Assert.True(Anim("Star2", "Leave2") && Anim("Star3", "Leave3") && Anim("Plant3", "Blow3"));
		player.Run(6.5f);
		Assert.Contains("DialogBubbleCalibrateText: You're breathing at <b>6.9</b> breaths per minute. How does it feel?", player.Dump());
		Assert.Contains("BPM: 6.9", player.Dump());
	}

	[Fact]
	public void TheStoredInhaleIsTheMeanAcceptedExhaleOverTheDropFraction() {
		// The 0.5 s exhale is not accepted; the three 2 s exhales average 2, stored as 2 / 1.333 ≈
		// 1.50.
		Play(Calibrate + "6 press 540 960; 6.5 release; 7 press 540 960; 9 release; 15 press 540 960; 17 release; 23 press 540 960; 25 release", 28f);
		Assert.Equal("Woah where am I?", GameObject.Find("DialogBubble2Text").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(2f / 1.333f, PlayerPrefs.GetFloat("calibratedInhaleTime"), 2);
	}

	[Fact]
	public void TheRateButtonsChangeTheBpmAndTheSceneMovesOnToTheFirstLevelOrLevelSelect() {
		Player player = Play("0.5 call NewOpeningController.EnterPart 5; 1 call NewOpeningController.OnGoFaster; 2" + Tap, 1.5f);
		// Going faster shows 7.0 and stores 60 / (7 × 3.3333) ≈ 2.571 s; the tap at 2 s has loaded
		// the first level by 2.5 s.
		Assert.Contains("BPM: 7.0", player.Dump());
		Assert.Equal(60f / (7f * 3.3333f), PlayerPrefs.GetFloat("calibratedInhaleTime"), 3);
		player.Run(1f);
		Assert.Equal("Level_1_ex", Application.loadedLevelName);

		player = new Player("0.5" + Tap);
		// With IsFirstTime 0 and an app version stored, the tap leads to level select instead.
		PlayerPrefs.SetInt("IsFirstTime", 0); PlayerPrefs.SetString("AppVersion", "1.0");
		player.Start("NewOpening");
		player.Run(1f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}
}

/*
 * Plays Level_1_ex through timed taps, presses and controller calls, then checks the dialog text,
 * animator flags and the scene loaded at given times. Said returns null when no dialog is shown,
 * and Play starts the level with a 3 s calibrated inhale.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialLevelTests {
	/// <summary>
	/// Only the coordinates are stored. The command word comes before them in each script.
	/// </summary>
	const string Tap = "540 960";

	static string Said() {
		GameObject text = GameObject.Find("DialogText");
		return text == null ? null : text.GetComponent<Text>().text;
	}

	static bool Animated(string name, string parameter) { return GameObject.Find(name).GetComponent<Animator>().GetBool(parameter); }

	/// <summary>The level with a 3 s calibrated inhale: a 4 s exhale.</summary>
	static Player Play(string input) {
		Player player = new Player(input);
		BreathingCalculator.SetCalibratedTime(3f);
		player.Start("Level_1_ex");
		return player;
	}

	[Fact]
	public void TheGuidedBreathsLeadToATimedExhaleThatIsRatedAndReachesTheCoin() {
		Player player = Play("0.5 tap " + Tap + "; 1 call TutorialLevelController.OnYes; 15.5 call TutorialLevelController.OnYes; 24 press " + Tap + "; 28 release");
		player.Run(0.3f);
		// At 0.8 s, after the tap at 0.5 s, the demonstration breath begins.
		Assert.Equal("We need to get going!", Said());
		player.Run(0.5f);
		Assert.Equal("Let me show you a breath", Said());
		player.Run(5.2f);
		Assert.Equal("finger_down", GameObject.Find("Finger").GetComponent<SpriteRenderer>().sprite.name);
		player.Run(9.3f);
		// At 15.3 s the example coin is taken and the prompt asks for readiness.
		Assert.True(Animated("ExampleCoin", "Pickup"));
		Assert.StartsWith("Ready?", Said());
		player.Run(12.9f);
		// The 4 s press from 24 s to 28 s matches the 4 s exhale and is rated perfect. The level
		// ends in LevelSelect by 35.2 s.
		Assert.NotNull(GameObject.Find("RingPerfect"));
		Assert.False(Animated("Claude", "FlyIn"));
		player.Run(7f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}

	[Fact]
	public void AMissedCoinAsksForARedoAndSkippingPlaysTheBreathAgain() {
		Player player = Play("0.5 tap " + Tap + "; 1 call TutorialLevelController.SkipTutorial; 10 press " + Tap + "; 12.7 release; 14.5 tap " + Tap
			+ "; 15.5 call TutorialLevelController.SkipTutorial; 25 press " + Tap + "; 29 release");
		// A 2.7 s press is short of the 4 s exhale, so the coin is missed.
		player.Run(14.2f);
		Assert.Equal("You missed the coin.", Said());
		Assert.True(Animated("Claude", "FlyIn"));
		player.Run(1f);
		Assert.Equal("Can I show you the breath again?", Said());
		Assert.NotNull(GameObject.Find("FailPrompts"));
		// At the redo the finish score sits on the finish line and the top score reads 0.
		Assert.Equal(GameObject.Find("FinishLine").transform.position, GameObject.Find("FinishScore").transform.position);
		Assert.Equal("0", GameObject.Find("ScoreTop").GetComponent<Text>().text);
		player.Run(1f);
		// SkipTutorial at 15.5 s clears the prompts and restarts the countdown. The full 4 s press
		// from 25 s then finishes the level.
		Assert.Null(GameObject.Find("FailPrompts"));
		Assert.Equal("3", GameObject.Find("Countdown").GetComponent<Text>().text);
		player.Run(20f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}

	[Fact]
	public void AMissedCoinWithoutInhaleCloudsStillBringsTheFlickedBoatBack() {
		Player player = Play("0.5 tap " + Tap + "; 1 call TutorialLevelController.SkipTutorial; 10 press " + Tap + "; 12.5 move 700 1100; 12.6 move 800 1200; 12.7 release");
		// The test removes the clouds so the return path runs without them.
		Object.FindObjectOfType<ModuleTutorialLevel>().inhaleClouds = null;
		player.Run(12.7f);
		// The flick carries the pather to about x 2.6, and 1.5 s later the ship is back at the
		// origin.
		Assert.Equal(2.6f, GameObject.Find("PlayerPather").transform.position.x, 1);
		player.Run(1.5f);
		Assert.Equal(Vector3.zero, GameObject.FindWithTag("Ship").transform.position);
	}

	[Fact]
	public void RepeatTutorialAtTheRedoReplaysTheDemonstratedBreath() {
		Player player = Play("0.5 tap " + Tap + "; 1 call TutorialLevelController.SkipTutorial; 10 press " + Tap + "; 12.7 release; 14.5 tap " + Tap
			+ "; 15.5 call TutorialLevelController.RepeatTutorial");
		// RepeatTutorial at 15.5 s clears the prompts and restarts the demonstration inhale in the
		// same scene.
		player.Run(16f);
		Assert.Null(GameObject.Find("FailPrompts"));
		Assert.True(Animated("CloudGuy", "Inhale"));
		Assert.Equal("Level_1_ex", Application.loadedLevelName);
	}
}

/*
 * Drives the first-launch tutorial, practice mode and the update notice through Player scripts of
 * time-stamped commands, then checks the dialog bubble, scene objects, PlayerPrefs and
 * BreathController state at chosen moments of simulated time. Each Run advances the clock, so a
 * command fires once the running total passes its time stamp. The first test points PlayerPrefs at
 * a temp file through PLAYERPREFS_FILE, so that a second Player boots on what the first one saved.
 * The other tests set prefs or APP_VERSION directly before Start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static InfiniteRunTests;
using States = BreathController.GameStates;

public class OnboardingTests {
	/// <summary>
	/// The leading space ends the time stamp and the trailing "; " ends the command, so the
	/// constant can sit between a time and the next one.
	/// </summary>
	const string Tap = " tap 540 960; ";

	[Fact]
	public void AFirstLaunchRunsTheTutorialWithASinkingAndARetryThenHandsOverToTheRunAndTheNextBootSkipsIt() {
		// The file is deleted first so the boot sees no saved prefs and treats the launch as a
		// first one.
		string prefs = Path.Combine(Path.GetTempPath(), "onboarding-prefs.json");
		File.Delete(prefs);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		try {
			// Taps through the dialog; no flick in the first practice exhale, a flick to the right in the retry.
			Player player = new Player("1.5" + Tap + "2" + Tap + "12.5" + Tap + "13" + Tap + "24" + Tap + "30.4 press 540 1400; 30.5 move 840 1400; 30.53 release; 35.5" + Tap);
			player.Start();
			// At 1.3 s no tap has fired yet. The tutorial boot leaves the beach and top score
			// unset and the scroll-out group hidden.
			player.Run(1.3f);
			GameStarter gs = UnityEngine.Object.FindObjectOfType<GameStarter>();
			Assert.True(gs.beach == null && gs.topScore == null && !gs.stuffToScrollOut.gameObject.activeSelf);
			Assert.Equal("Welcome!", Shown("DialogBubbleText"));
			player.Run(0.5f);
			Assert.Equal("Breathing in Flowy is simple.\nCopy me!", Shown("DialogBubbleText"));
			player.Run(10.5f);
			Assert.Equal("Simple!\nNow let's put our breath to use!", Shown("DialogBubbleText"));
			// At 20.3 s the finger prompt for the first practice exhale is up. With no flick, the
			// boat sinks by 23.5 s.
			player.Run(8f);
			NewNewFirstLoad first = UnityEngine.Object.FindObjectOfType<NewNewFirstLoad>();
			Assert.True(first.tutorialFinger.activeSelf);
			player.Run(3.2f);
			Assert.Equal(0, first.playerBoat.health);
			Assert.Equal("Oh no, you sunk!\nMove out of the way of the rocks!", Shown("DialogBubbleText"));
			// The tap at 24 s retries, and the flick at 30.4 s moves the boat clear, so at 35.3 s
			// it is past x 1.
			player.Run(11.8f);
			Assert.Equal("Great!\nKeep the boat going as long as you can!", Shown("DialogBubbleText"));
			Assert.True(first.playerBoat.transform.position.x > 1f);
			// GetInt's default of 1 makes a missing key read as a first launch as well. The flag
			// only drops to 0 after the last tap at 35.5 s.
			Assert.Equal(1, PlayerPrefs.GetInt("IsFirstTime", 1));
			player.Run(2.7f);
			Assert.Equal(0, PlayerPrefs.GetInt("IsFirstTime", 1));
			Assert.Equal("1.0", PlayerPrefs.GetString("AppVersion"));
			Assert.Equal(States.COUNTDOWN, BreathController.S_GetState());
			player.Quit();

			// This second boot has no input and reads the same prefs file, so the tutorial is
			// skipped and the beach is built.
			player = new Player();
			player.Start();
			player.Run(1f);
			Assert.False(NewNewFirstLoad.HasTutorial());
			Assert.True(UnityEngine.Object.FindObjectOfType<GameStarter>().beach != null);
		} finally {
			// Clearing the variable and deleting the file in finally keeps later tests off these
			// prefs even when an assertion fails.
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
			File.Delete(prefs);
		}
	}

	[Fact]
	public void PracticeModeTalksThenRunsModuleOneWhoseBoardsShareAMinutesCoinsAmongItsBreathsAndStartRealGameLeavesIt() {
		Player player = Play("0.5 call GameStarter.StartPractice; 5" + Tap + "5.5" + Tap + "15 press 540 800; 20.4 release; 22 call GameStarter.StartRealGame");
		// A 4 s inhale is 4.5 breaths a minute: five breaths share the six coins.
		BreathingCalculator.SetCalibratedTime(4f);
		// The queue is static, so it is nulled to make sure the one checked below is built during
		// this run.
		PracticeCoinSpawner.spawnNumQueue = null;
		GameStarter gs = UnityEngine.Object.FindObjectOfType<GameStarter>();
		player.Run(4.95f);
		Assert.Equal(0f, gs.practiceMode.transform.localPosition.x);
		Assert.Equal("Welcome to practice mode - it never ends!", Shown("DialogBubbleText"));
		player.Run(9.25f);
		// At 14.2 s, after the taps at 5 s and 5.5 s, module one's board is up. The queue holds
		// four counts, and with the board's coins they make six. Six coins over five breaths gives
		// one breath two coins, so the board shows 1 or 2.
		Assert.Equal("Practice_A(Clone)", ModuleFinishLine.currBoardName);
		int onBoard = UnityEngine.Object.FindObjectsOfType<TemplatePrefabReplacer>().Length;
		Assert.Equal(4, PracticeCoinSpawner.spawnNumQueue.Count);
		Assert.Equal(6, onBoard + PracticeCoinSpawner.spawnNumQueue.Sum());
		Assert.InRange(onBoard, 1, 2);
		// The 5.4 s press from 15 s to 20.4 s has to collect at least 100 points per coin on the
		// board.
		player.Run(6.3f);
		Assert.True(WinConController.CurrScore() >= 100 * onBoard);
		// StartRealGame at 22 s hides practice, starts the countdown and resets the score to 0.
		player.Run(3.5f);
		Assert.False(gs.practiceMode.gameObject.activeSelf);
		Assert.Equal(States.COUNTDOWN, BreathController.S_GetState());
		Assert.Equal(0, WinConController.CurrScore());
	}

	[Fact]
	public void TheUpdateNoticeAdvancesOnTapsAndItsCloudsExitLoadsLevelInfinite() {
		// The build reports 1.1 while the prefs say 1.0 and not a first launch, so the boot opens
		// AddMessage instead of the tutorial.
		Environment.SetEnvironmentVariable("APP_VERSION", "1.1");
		Player player = new Player("2" + Tap + "2.5" + Tap + "3" + Tap + "3.5" + Tap + "4" + Tap + "4.5" + Tap + "5" + Tap + "5.5" + Tap + "6.5 call OldVersionMsgSequencer.LoadNextScene");
		PlayerPrefs.SetInt("IsFirstTime", 0);
		PlayerPrefs.SetString("AppVersion", "1.0");
		player.Start();
		player.Run(1.8f);
		// The variable is cleared after boot, and the scene already loaded is the AddMessage one
		// checked next.
		Environment.SetEnvironmentVariable("APP_VERSION", null);
		Assert.Equal("AddMessage", Application.loadedLevelName);
		Assert.Equal("Hello!\nWe’ve just updated Flowy.", Shown("DialogBubbleText"));
		// Eight taps half a second apart step the notice. At 5.2 s the last page is up, and the
		// tap at 5.5 s sets the cloud animator's End flag by 5.7 s.
		player.Run(3.4f);
		Assert.Equal("Try the new tutorial!\nHave fun!", Shown("DialogBubbleText"));
		player.Run(0.5f);
		Assert.True(UnityEngine.Object.FindObjectOfType<OldVersionMsgSequencer>().cloudInOutAnim.GetComponent<Animator>().GetBool("End"));
		// LoadNextScene, called at 6.5 s, has loaded Level_Infinite by 6.9 s.
		player.Run(1.2f);
		Assert.Equal("Level_Infinite", Application.loadedLevelName);
	}
}

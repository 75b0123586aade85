/*
 * Exercises the dev menu and DevLevel through GUI clicks, typed fields and method calls in the
 * input script. Run starts a Player at a scene and plays the script for the seconds given, and
 * Text reads a named UI Text. Tests that change shared state (DEBUG_BUILD, enableDevMenu,
 * gameType, the calibrated inhale, Engine.Output) put it back in finally blocks so later tests
 * start as before. Session routes engine output into a list to check that no exception was logged
 * and returns the statistics bubble's text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DevMenuTests {
	/// <summary>Starts at the scene (the boot scene if null) and plays the input for the seconds given.</summary>
	static Player Run(string scene, string input, float seconds) {
		Player player = new Player(input);
		player.Start(scene);
		player.Run(seconds);
		return player;
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

	[Fact]
	public void MenuListsTheScenesLoadsTheOneClickedAndXClosesItButAReleaseBuildHasNoMenu() {
		Run(null, "0.5 gui Menu; 0.7 gui SceneSelection", 1f);
		// GuiShown lists the GUI labels in order: X, SceneSelection, then one bracketed entry per
		// scene name.
		Assert.Equal(new[] { "[X]", "[SceneSelection]" }.Concat(Scenes.Names.Select(n => "[" + n + "]")), Engine.GuiShown());
		Run(null, "0.5 gui Menu; 0.7 gui SceneSelection; 0.9 gui X", 1.2f);
		Assert.Equal(new[] { "[Menu]" }, Engine.GuiShown());
		Run(null, "0.5 gui Menu; 0.7 gui SceneSelection; 0.9 gui Calibrate", 1.2f);
		Assert.Equal("Calibrate", Application.loadedLevelName);
		try {
			Environment.SetEnvironmentVariable("DEBUG_BUILD", "0");
			// With DEBUG_BUILD set to "0" the Menu click finds nothing, as no GUI is shown.
			Run(null, "0.5 gui Menu", 1f);
			Assert.Empty(Engine.GuiShown());
		} finally {
			Environment.SetEnvironmentVariable("DEBUG_BUILD", null);
			// enableDevMenu is set back to true so later tests get the menu.
			GlobalSettings.enableDevMenu = true;
		}
	}

	[Fact]
	public void ResetWipesThePrefsAndTheCachedStarsAndRestartsAsAFirstTimerWhileTheUpdaterTestRestartsAsAnUpdate() {
		Player player = new Player("0.3 gui AddStars; 1.2 gui Reset&Restart");
		// Brings the stars to 4 whatever earlier tests left, so the AddStars click at 0.3 s shows
		// 5.
		PlayerMetaData.AddStars(4 - PlayerMetaData.GetStars());
		PlayerMetaData.FirstTimeDone();
		player.Start("LevelSelect");
		player.Run(1f);
		Assert.Equal("5", Text("Stars"));
		player.Run(0.5f);
		// Reset&Restart at 1.2 s lands in Level_Infinite with prefs and stars cleared, as for a
		// first-timer.
		Assert.Equal("Level_Infinite", Application.loadedLevelName);
		Assert.True(PlayerMetaData.IsFirstTime());
		Assert.Equal(0, PlayerMetaData.GetStars());

		Run("LevelSelect", "0.3 gui UpdaterTest", 0.6f);
		Assert.Equal("AddMessage", Application.loadedLevelName);
		Assert.False(PlayerMetaData.IsFirstTime());
	}

	[Fact]
	public void PrototypeMenuHandsTheTypedValuesAndControlTypeToTheLevelAndPicksTheNextBoard() {
		ModuleFinishLine.TYPE type = ModuleFinishLine.gameType;
		try {
			// Types 4 into the first field and 60 into the second, picks Joystick, then Next three
			// times and Prev once. That is a net two steps on, to Board_C, and one breath follows.
			Run("DevLevel", "0.2 type 4; 0.3 field 1; 0.4 type 60; 0.5 gui Joystick; 1 gui Next; 1.2 gui Next; 1.4 gui Next; 1.6 gui Prev; 9.5 press 540 600; 15 release", 22f);
			Assert.Equal(ModuleFinishLine.TYPE.JOYSTICK, ModuleFinishLine.gameType);
			Assert.Equal(60f, UnityEngine.Object.FindObjectOfType<PlayerBoatMovement>().maxSpeed);
			Assert.True(UnityEngine.Object.FindObjectOfType<ModuleFinishLine>().stopPlayerOnFinish);
			string debug = GameObject.Find("BreathDebug").GetComponent<GUIText>().text;
			// The typed 4 became the inhale duration.
			Assert.Contains("Inhale Duration: 4.000", debug);
			Assert.EndsWith("Board_C(Clone)", debug);
			Assert.Equal(new[] { "[Menu]", "Board_A", "[Prev]", "[Next]" }, Engine.GuiShown());
		} finally {
			ModuleFinishLine.gameType = type;
			BreathingCalculator.SetCalibratedTime(3f);
		}
	}

	[Fact]
	public void FasterAndSlowerMoveTheRateByHalfABreathAMinuteAndTheBubbleAndDisplayFollow() {
		try {
			Run("DevLevel", "0.3 call SetBpmController.OnFaster; 0.5 call SetBpmController.OnFaster; 0.7 call SetBpmController.OnSlower", 1f);
			Assert.Equal("You're breathing at\n6.5\nbreaths per minute.", Text("RateBubbleText"));
			Assert.Equal("6.5", Text("BPM"));
			// Worked: Faster twice and Slower once take 6 BPM to 6.5, and with the cycle 10/3 of
			// the inhale that stores 60 / (6.5 × 3.3333) ≈ 2.77 s.
			Assert.Equal(60f / (6.5f * 3.3333f), PlayerPrefs.GetFloat("calibratedInhaleTime"), 3);
		} finally {
			BreathingCalculator.SetCalibratedTime(3f);
		}
	}

	/// <summary>A new start of the app: from the dev menu into DevLevel, three breaths to the level's end (if play), then quit; nothing throws.</summary>
	static string Session(bool play) {
		// Three 4 s exhales, about 10.5 s apart.
		string breaths = "; 9.5 press 540 600; 13.5 release; 20 press 540 600; 24 release; 30.5 press 540 600; 34.5 release";
		List<string> log = new List<string>();
		Engine.Output = log.Add;
		try {
			// Quit ends the run so the session is recorded before the next Session starts.
			Run(null, "0.5 gui Menu; 0.8 gui SceneSelection; 1.2 gui DevLevel" + (play ? breaths : ""), play ? 45f : 2f).Quit();
		} finally { Engine.Output = Console.WriteLine; }
		Assert.DoesNotContain(log, l => l.Contains("Exception"));
		return Text("StatsBubbleText");
	}

	[Fact]
	public void EachRunEndsTheLevelWithoutAnErrorRecordsASessionAndTheStatisticsListTheEarlierOnesByDayWithTheLifetimeBreaths() {
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "{}");
		try {
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
			// On the first run nothing has been recorded yet, so only the current session and 0
			// lifetime breaths show.
			Assert.Equal("Session Data\n\nCurrent session  played 0 seconds.\n\nLifetime Data\n\nBreaths Taken: 0", Session(true));
			// After one played session the list shows a day line and the session line, each 39
			// seconds, and lifetime breaths of 3.
			Assert.Matches(@"^Session Data\n\n\S+ played 0minutes 39seconds\.\n.+ played 0minutes 39seconds\.\n\nCurrent session  played 0 seconds\.\n\nLifetime Data\n\nBreaths Taken: 3$", Session(true));
			// The third, unplayed run shows the day total of 78 s (1 minute 18 seconds) above the
			// two 39 s sessions, and 6 breaths.
			Assert.Matches(@"^Session Data\n\n\S+ played 1minutes 18seconds\.\n.+ played 0minutes 39seconds\.\n.+ played 0minutes 39seconds\.\n\nCurrent session  played 0 seconds\.\n\nLifetime Data\n\nBreaths Taken: 6$", Session(false));
			// Only the two played sessions are in s_sessionList; the 2 s menu-only run adds none.
			Assert.Equal(2, PlayerPrefs.GetString("s_sessionList").Split(',', StringSplitOptions.RemoveEmptyEntries).Length);
		} finally {
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
			File.Delete(file);
		}
	}
}

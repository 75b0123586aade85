/*
 * Tests Level_Infinite's side menu, the weekly survey reminder, daily play time, survey uploads
 * and the feedback web page, mostly by reading the log of Engine output. Each test instance sends
 * Engine output to its own list and snapshots four environment variables. xUnit calls Dispose
 * after each test, which restores the output and the variables and clears the cached time zone.
 * Play seeds the prefs of a returning player before Start so the boot skips the tutorial.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Level_Infinite's side menu, its weekly reminder and play time, and the feedback centre's web page.</summary>
public class SidePanelTests : IDisposable {
	static readonly string[] Settings = { "PLAYERPREFS_FILE", "SERVER_URL", "MAILCHIMP_FILE", "TZ" };
	/// <summary>
	/// Unset variables are saved as null, and setting null back removes them.
	/// </summary>
	readonly Dictionary<string, string> saved = Settings.ToDictionary(s => s, Environment.GetEnvironmentVariable);
	readonly List<string> log = new List<string>();

	public SidePanelTests() { Engine.Output = log.Add; }

	public void Dispose() {
		Engine.Output = Console.WriteLine;
		foreach (var s in saved) Environment.SetEnvironmentVariable(s.Key, s.Value);
		// Clearing the cache makes the local zone re-read after TZ is restored, so a changed zone
		// does not carry into later tests.
		TimeZoneInfo.ClearCachedData();
	}

	/// <summary>A returning player with a 3 s inhale, started in the given scene (Start boots through OneSignal's registration).</summary>
	static Player Play(string input, string scene = "Level_Infinite", params (string key, string value)[] prefs) {
		Player player = new Player(input);
		// The prefs are set between construction and Start, so the boot already sees them. Extra
		// prefs are always stored as strings.
		PlayerPrefs.SetInt("IsFirstTime", 0);
		PlayerPrefs.SetString("AppVersion", "1.0");
		foreach (var p in prefs) PlayerPrefs.SetString(p.key, p.value);
		BreathingCalculator.SetCalibratedTime(3f);
		player.Start(scene);
		return player;
	}

	bool Logged(string text) { return log.Any(l => l.Contains(text)); }

	/// <summary>
	/// Days from now to the stored reminder, rounded to a tenth.
	/// </summary>
	static double DaysToReminder() { return Math.Round((DateTime.Parse(PlayerPrefs.GetString("ReminderTime")) - DateTime.UtcNow).TotalDays, 1); }

	[Fact]
	public void TheMenuPausesTheGameUntilItClosesAndItsEntriesStartPracticeThenTheRealGame() {
		Player player = Play("0.5 call SidePanel.TogglePanel; 3 key Escape; 4 call SidePanel.TogglePanel; 6 call SidePanel.SelectPanel 1; 11 tap 540 960; 11.5 tap 540 960; 13 call SidePanel.TogglePanel; 15 call SidePanel.SelectPanel 2");
		SidePanel menu = UnityEngine.Object.FindObjectOfType<SidePanel>();
		ScrollPanelBase practice = UnityEngine.Object.FindObjectOfType<GameStarter>().practiceMode;
		// At 2.5 s the open menu has paused the game and stopped time, and the camera has shifted
		// to x 2. Escape at 3 s undoes all of this.
		player.Run(2.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(GlobalSettings.gamePaused);
		Assert.Equal(-200f, menu.transform.localPosition.x);
		Assert.Equal(2f, Camera.main.transform.localPosition.x);
		player.Run(1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GlobalSettings.gamePaused);
		Assert.Equal(0f, Camera.main.transform.localPosition.x);
		player.Run(4.5f);
		Assert.False(GlobalSettings.gamePaused);
		// SelectPanel 1 at 6 s slides practice in without pausing.
		Assert.Equal(0f, practice.transform.localPosition.x);
		player.Run(9.5f);
		// At 17.5 s the menu sits at -1000 and practice is gone after SelectPanel 2.
		Assert.Equal(-1000f, menu.transform.localPosition.x);
		Assert.False(practice.gameObject.activeSelf);
		// Practice starts a run (module 1) after its dialog, the real game another.
		Assert.Equal(2, log.Count(l => l.EndsWith(" Begins")));
		// The last start logged is the Level_Infinite screen, which belongs to the real game.
		Assert.EndsWith("GA: screen Level_Infinite Begins", log.Last(l => l.EndsWith(" Begins")));
	}

	[Fact]
	public void TheBoardPressedOnTheMenusBoardPageComesNextInTheRun() {
		Player player = Play("0.5 call SidePanel.TogglePanel; 2.5 call SidePanel.SelectPanel 999; 6 press 540 1100; 8.5 release; 19 press 540 800; 19.6 release");
		// The board name is static, so it is cleared to keep an earlier run's board from passing
		// the check.
		ModuleFinishLine.currBoardName = null;
		player.Run(4f);
		SelectBoardBtn[] buttons = UnityEngine.Object.FindObjectsOfType<SelectBoardBtn>();
		Assert.Equal(new[] { "Coins_A", "Coins_B", "Rocks_A", "Rocks_B", "Gold", "Whale", "Clouds" }, buttons.Select(b => b.btnText.text));
		// In the order asserted above, index 3 is Rocks_B.
		buttons[3].OnPress();
		player.Run(1.5f);
		Assert.False(GlobalSettings.gamePaused);
		player.Run(15f);
		Assert.Equal("Rocks_B(Clone)", ModuleFinishLine.currBoardName);
	}

	[Fact]
	public void RestartingTheTutorialWipesThePlayerAndReloadsTheLevelIntoTheFirstLoad() {
		Player player = Play("0.5 call SidePanel.TogglePanel; 2.5 call SidePanel.RestartTutorial");
		string id = PlayerMetaData.GetUserID();
		player.Run(3f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GlobalSettings.gamePaused);
		Assert.True(PlayerMetaData.IsFirstTime());
		Assert.False(PlayerPrefs.HasKey("AppVersion"));
		Assert.False(UnityEngine.Object.FindObjectOfType<GameStarter>().stuffToScrollOut.gameObject.activeSelf);
		// The restart makes a new user ID and stores it under pmd_UID.
		Assert.NotEqual(id, PlayerMetaData.GetUserID());
		Assert.Equal(PlayerMetaData.GetUserID(), PlayerPrefs.GetString("pmd_UID"));
	}

	[Fact]
	public void NotificationsOnBookTheReminderAWeekAfterTheLastSurveyOffDeletesItAndStartRenewsAPastOne() {
		string lastSurvey = DateTime.UtcNow.AddDays(-3).ToString(SidePanel.datePatt);
		// The survey entry is dated three days back, so a reminder a week after it falls about
		// four days ahead. The second toggle at 2 s turns notifications off.
		Player player = Play("1 web togglenotifications; 2 web togglenotifications", "Start", ("AllPrevGad7", "12," + lastSurvey + "|"));
		player.Run(1.5f);
		Assert.Equal(1, PlayerPrefs.GetInt("Notifications"));
		Assert.InRange(DaysToReminder(), 3.5, 4.0);
		string id = PlayerPrefs.GetString("ReminderID");
		Assert.True(Logged("OneSignal: would post notification {\"contents\":{\"en\":\"Fill in your wellbeing survey in the Calm School?\"}"));
		player.Run(1f);
		Assert.False(PlayerPrefs.HasKey("Notifications") || PlayerPrefs.HasKey("ReminderID") || PlayerPrefs.HasKey("ReminderTime"));
		// Turning off drops all three keys and sends a delete request for the booked ID.
		Assert.True(Logged("WWW: GET https://www.game-server.example/deletenotification?id=" + id));

		// A reminder a day in the past is replaced on Start by one seven days ahead with a new ID.
		player = Play("", "Start", ("ReminderTime", DateTime.UtcNow.AddDays(-1).ToString("U")));
		player.Run(0.5f);
		Assert.Equal(7, DaysToReminder());
		Assert.NotEqual(id, PlayerPrefs.GetString("ReminderID"));
	}

	[Fact]
	public void PlayTimeAddsUpThroughTheDayAndIsFiledUnderItsDateWhenTheDayChanges() {
		// In a zone whose date is not UTC's, the day compared is still the stored UTC day.
		Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour >= 10 ? "Pacific/Kiritimati" : "Pacific/Pago_Pago");
		TimeZoneInfo.ClearCachedData();
		string today = DateTime.UtcNow.Date.ToString(SidePanel.datePatt), yesterday = DateTime.UtcNow.Date.AddDays(-1).ToString(SidePanel.datePatt);
		foreach (string day in new[] { today, yesterday }) {
			Player player = new Player();
			PlayerPrefs.SetFloat("currentGameTime", 300f);
			PlayerPrefs.SetString("currentGameDate", day);
			player.Start("Level_Infinite");
			player.Run(1f);
			Application.LoadLevel(Application.loadedLevel); // a replay: the time before it counts once
			player.Run(1f);
			// On the same day, 300 s plus the two 1 s runs give 302.
			if (day == today) Assert.Equal(302f, PlayerPrefs.GetFloat("currentGameTime"), 0);
		}
		// A stored day that is not today is filed as "300,day|", and today's count restarts at 2.
		Assert.Equal("300," + yesterday + "|", PlayerPrefs.GetString("SessionData"));
		Assert.Equal(today, PlayerPrefs.GetString("currentGameDate"));
		Assert.Equal(2f, PlayerPrefs.GetFloat("currentGameTime"), 0);
	}

	[Fact]
	public void SurveyAnswersFromThePageStayCachedOfflineAndGoOutOnALaterRunWithTheServer() {
		string prefs = Path.GetTempFileName(), serverLog = Path.GetTempFileName();
		// A prefs file holding an empty JSON object gives an empty store.
		File.WriteAllText(prefs, "{}");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		Player player = Play("1 web gadsurvey a=1&b=3&c=2; 1.5 web feedbacksurvey Fun%3F=Yes");
		player.Run(2f);
		string id = PlayerMetaData.GetUserID();
		Assert.StartsWith("6,", PlayerPrefs.GetString("AllPrevGad7"));
		Assert.True(Logged("WebView JS: buildgadGraph()"));
		// Answers are cached as question and answer pairs: the first pair is a=1, the total 1 + 3
		// + 2 = 6 is stored at index 3, and the user ID at index 4.
		Assert.Equal(new[] { "a", "1", "totalscore", "6", "user_id", id }, new[] { "GAD7Q_0", "GAD7A_0", "GAD7Q_3", "GAD7A_3", "GAD7Q_4", "GAD7A_4" }.Select(k => PlayerPrefs.GetString(k)));
		Assert.Equal("Yes", PlayerPrefs.GetString("FeedbackA_0"));
		player.Quit();

		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		// Listening on port 0 gets a free port from the system, which is released for the server
		// to use.
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), port.ToString(), serverLog, "--count", "1" }) psi.ArgumentList.Add(a);
		using (Process server = Process.Start(psi)) {
			try {
				// Reading the server's first output line waits until it is up before the game
				// boots.
				server.StandardOutput.ReadLine();
				Environment.SetEnvironmentVariable("SERVER_URL", "http://127.0.0.1:" + port);
				player = new Player();
				player.Start("Level_Infinite");
				player.Run(0.5f);
				// The server has to end by itself within 10 s. finally kills it otherwise.
				Assert.True(server.WaitForExit(10000));
			} finally { if (!server.HasExited) server.Kill(); }
		}
		Assert.Equal("POST /survey/gad7 | a=1 | b=3 | c=2 | totalscore=6 | user_id=" + id, File.ReadAllText(serverLog).Trim());
		Assert.True(Logged("GA: event Feedback/Fun?/Yes"));
		// Once sent, the cached survey and feedback keys are removed.
		Assert.False(PlayerPrefs.HasKey("GAD7Q_0") || PlayerPrefs.HasKey("FeedbackQ_0"));
		File.Delete(prefs); File.Delete(serverLog);
	}

	[Fact]
	public void SurveyAnswersWhoseUploadIsCutOffStayCached() {
		TcpListener dropping = new TcpListener(IPAddress.Loopback, 0);
		dropping.Start();
		// Every connection is accepted and closed at once. Stop makes AcceptTcpClient throw, which
		// ends the loop.
		System.Threading.Tasks.Task.Run(() => { try { while (true) dropping.AcceptTcpClient().Close(); } catch (Exception) { } });
		try {
			Environment.SetEnvironmentVariable("SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)dropping.LocalEndpoint).Port);
			Player player = Play("1 web gadsurvey a=1&b=3&c=2");
			player.Run(2f);
		} finally { dropping.Stop(); }
		Assert.True(Logged("FAIL??"));
		// The failed upload leaves the answers cached.
		Assert.Equal(new[] { "a", "1", "totalscore", "6" }, new[] { "GAD7Q_0", "GAD7A_0", "GAD7Q_3", "GAD7A_3" }.Select(k => PlayerPrefs.GetString(k)));
	}

	[Fact]
	public void TheMenuOpensThePageOnItsSectionAndThePagesLinksAreHandled() {
		string list = Path.GetTempFileName();
		// The mailing list file receives the address the page submits.
		Environment.SetEnvironmentVariable("MAILCHIMP_FILE", list);
		Player player = Play("0.5 call SidePanel.TogglePanel; 2.5 call SidePanel.SelectPanel 4; 3 web emaillist email=calm%40example.com; 3.5 web closeexpander; 4 web close; 4.5 key Escape");
		player.Run(3.2f);
		Assert.True(Logged("WebView JS: loadFeedbackCentre()"));
		Assert.True(Logged("WebView: show file:///android_asset/feedback.html"));
		player.Run(1f);
		// The form's %40 arrives decoded as an @.
		Assert.Equal("calm@example.com", File.ReadAllText(list).Trim());
		Assert.True(Logged("WebView JS: swapThanksEmail()"));
		// closeexpander at 3.5 s stores SlideUpHidden.
		Assert.Equal(1, PlayerPrefs.GetInt("SlideUpHidden"));
		player.Run(1f);
		Assert.True(Logged("WebView: hide"));
		Assert.False(GlobalSettings.gamePaused);
		// Page close at 4 s and Escape at 4.5 s hide the view and unpause the game, and no script
		// error is logged.
		Assert.False(Logged("ReferenceError"));
		File.Delete(list);
	}
}

/*
 * Holds the tests for SailRepair, SailRepair_old and EndingScene, and the internal helpers that
 * the popper and onboarding tests also import. Play sets each controller's private static
 * hasPlayedSpeech through reflection before Start, which decides whether the start dialog plays.
 * Breath waits for a state, steers the glow over the waiting orbs with Finger, parks it low on the
 * screen, releases after 3 s and returns the score gained. Until polls one frame at a time and
 * fails the test if its condition never holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using States = BreathController.GameStates;

public class SailRepairTests {
	/// <summary>A new run of the scene; the start dialog plays as on the first time in an app session, or not.</summary>
	static Player Play(string scene, bool dialog = false) {
		Player p = new Player();
		// true marks the speech as already played, so the dialog shows only when dialog is
		// requested. Both variants are set because either scene may be loaded.
		foreach (Type t in new[] { typeof(SailRepairController), typeof(SailRepairController_old) })
			t.GetField("hasPlayedSpeech", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, !dialog);
		BreathingCalculator.SetCalibratedTime(3f);
		p.Start(scene);
		return p;
	}

	internal static void Until(Player p, Func<bool> done, float seconds = 20f) {
		// The loop steps one frame at a time for at most seconds of simulated time. The closing
		// assert turns a timeout into a failure instead of a silent return.
		for (float t = 0; t < seconds && !done(); t += Player.FrameTime) p.Run(Player.FrameTime);
		Assert.True(done());
	}

	/// <summary>
	/// Press and release one frame apart at the screen centre.
	/// </summary>
	static void Tap(Player p) { p.Do("press 540 960"); p.Run(Player.FrameTime); p.Do("release"); }

	internal static bool Shown(string name) { return GameObject.Find(name) != null; }
	/// <summary>
	/// Gives null when the object is absent, so Until can poll for text that has not appeared yet.
	/// </summary>
	static string Text(string name) { return Shown(name) ? GameObject.Find(name).GetComponent<Text>().text : null; }
	internal static OrbController[] Orbs(params OrbController.STATE[] states) { return UnityEngine.Object.FindObjectsOfType<OrbController>().Where(o => states.Contains(o.currState)).ToArray(); }

	/// <summary>The finger, at the point that puts the glow (a quarter unit above it) on world.</summary>
	internal static void Finger(Player p, string action, Vector3 world) {
		// The glow sits a quarter unit above the finger, so the finger goes that far below the
		// target.
		Vector3 s = Camera.main.WorldToScreenPoint(world - new Vector3(0, 0.25f, 0));
		// Invariant formatting keeps a '.' decimal point whatever the culture.
		p.Do(FormattableString.Invariant($"{action} {s.x} {s.y}"));
	}

	/// <summary>One breath once the game waits in that state: press, steer the glow over each orb waiting and off the spawn area, release after 3 s; the points it scored.</summary>
	static int Breath(Player p, States waitFor) {
		Until(p, () => BreathController.S_GetState() == waitFor);
		p.Run(0.3f);
		OrbController[] orbs = Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING);
		int before = WinConController.CurrScore();
		Finger(p, "press", orbs[0].transform.position);
		p.Run(0.6f);
		foreach (OrbController orb in orbs) { if (orb) Finger(p, "move", orb.transform.position); p.Run(0.1f); }
		// The glow is parked at world y -4 so it does not take orbs that spawn while the breath is
		// held.
		Finger(p, "move", new Vector3(0, -4, 0));
		// 0.6 + 0.1n + max(0.1, 2.4 - 0.1n) adds up to 3 s for up to 23 orbs. For example, 4 orbs
		// give 0.6 + 0.4 + 2.0.
		p.Run(Mathf.Max(0.1f, 2.4f - 0.1f * orbs.Length));
		// A destroyed orb also passes, so the check only requires that no orb is still waiting
		// when the breath is released.
		Assert.All(orbs, o => Assert.False(o && (o.currState == OrbController.STATE.READY || o.currState == OrbController.STATE.SPAWNING)));
		p.Do("release");
		p.Run(Player.FrameTime);
		return WinConController.CurrScore() - before;
	}

	[Fact]
	public void TheDialogThenSixBreathsOverTheOrbsGlowTheSailAndEndWithAStarThenTheEndingOnAFirstRun() {
		Player p = Play("SailRepair", dialog: true);
		p.Run(0.6f);
		Assert.True(Shown("StartDialog 1"));
		Tap(p); p.Run(0.7f);
		Assert.False(Shown("StartDialog 1"));
		Assert.True(Shown("StartDialog 2"));
		// Three taps close the dialog, and the breath cycle starts in RISE.
		Tap(p); p.Run(0.2f); Tap(p); p.Run(0.2f);
		Assert.Equal(States.RISE, BreathController.S_GetState());

		for (int round = 0; round < 6; round++) {
			int scored = Breath(p, States.WAITDROP);
			// Each round's exhale score label has to show exactly the points that round gained.
			Until(p, () => Text("ExhaleScore") == scored.ToString());
		}
		Until(p, () => Shown("EndYes") && Shown("EndNo"));
		int score = WinConController.CurrScore();
		Assert.True(score >= 50 && score < 6000);
		Assert.Equal(score.ToString(), Text("EndScore"));
		// One star: only Star1 has a sprite, which matches the stored rating of 1 for a score
		// between 50 and 6000.
		Assert.Equal(new[] { "Star", null, null }, new[] { "Star1", "Star2", "Star3" }.Select(s => GameObject.Find(s).GetComponent<SpriteRenderer>().sprite?.name));
		Assert.Equal(1, PlayerPrefs.GetInt("level_SailRepair_Rating"));
		Assert.Equal(score, PlayerPrefs.GetInt("level_SailRepair_HiScore"));
		// Bar and sail both follow score over 200, and the sail's alpha is 0.05 higher. For
		// example, 60 points give 0.3 and 0.35.
		Assert.Equal(score / 200f, GameObject.Find("HUDBar").transform.localScale.x, 3);
		Assert.Equal(score / 200f + 0.05f, GameObject.Find("Sail").GetComponent<SpriteRenderer>().color.a, 2);

		p.Do("call SailRepairController.OnEndNo"); p.Run(0.1f);
		Assert.Equal("EndingScene", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("IsFirstTime"));
	}

	[Fact]
	public void TheOlderVariantCollectsWhileThePressInhalesAndShipsTheOrbsToTheSail() {
		Player p = Play("SailRepair_old");
		// In the old variant the orbs are taken during the START-state press, and the game is in
		// HOLD right after release.
		Assert.Equal(2, Breath(p, States.START));
		Assert.Equal(States.HOLD, BreathController.S_GetState());
		Until(p, () => Text("ExhaleScore") == "2");
		Until(p, () => BreathController.S_GetState() == States.START);
		// Two points over 200 give a bar of 0.01.
		Assert.Equal(0.01f, GameObject.Find("HUDBar").transform.localScale.x, 3);
		Assert.True(GameObject.Find("Sail").GetComponent<SpriteRenderer>().color.a > 0.05f);
		Assert.Equal(4, Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING).Length);
	}

	[Fact]
	public void TheEndingDialogAdvancesOnTapsThenVisitOpensTheSiteAndPlayAgainLoadsTheSailRepair() {
		List<string> log = new List<string>();
		// Engine output goes to the list so the OpenURL line can be checked. finally puts it back.
		Engine.Output = log.Add;
		try {
			Player p = Play("EndingScene");
			p.Run(0.6f);
			Assert.True(Shown("EndDialog 1"));
			for (int i = 2; i <= 3; i++) {
				Tap(p); p.Run(0.7f);
				// Each tap hides the page before it and shows the next one.
				Assert.Equal(new[] { false, true }, new[] { Shown("EndDialog " + (i - 1)), Shown("EndDialog " + i) });
			}
			Assert.True(Shown("Tap"));
			Tap(p); p.Run(0.7f);
			Assert.False(Shown("EndDialog 3") || Shown("Tap"));
			// Both buttons fire in the same step. The visit logs the OpenURL, and the play-again
			// loads SailRepair.
			p.Do("call EndScreenController.BtnVisit"); p.Do("call EndScreenController.BtnPlayAgain"); p.Run(0.1f);
			Assert.Contains(log, l => l.EndsWith("OpenURL: http://www.game-site.example/"));
			Assert.Equal("SailRepair", Application.loadedLevelName);
		} finally { Engine.Output = Console.WriteLine; }
	}

	[Fact]
	public void OrbsTouchedCountOnceTheRestAreCulledAndTheNextRoundSpawnsTheTierAboveTheBestHaul() {
		Player p = Play("SailRepair");
		// The 2 orbs, and maybe the one added when all are taken.
		int haul = Breath(p, States.WAITDROP);
		Assert.InRange(haul, 2, 3);
		Until(p, () => BreathController.S_GetState() == States.WAITDROP);
		// After a haul, the next round waits with four orbs.
		Assert.Equal(4, Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING).Length);
		// A breath that misses, the finger at the top: the orbs left are culled when it is released, and the glow glides back no faster than its top speed.
		OrbAbsorber glow = UnityEngine.Object.FindObjectOfType<OrbAbsorber>();
		p.Do("press 540 1850"); p.Run(3f);
		Vector3 from = glow.transform.position;
		p.Do("release"); p.Run(0.1f);
		// In 0.1 s the glow moves at most 0.1 × maxSpeed, with 0.001 of slack for float error.
		Assert.InRange(Vector3.Distance(from, glow.transform.position), 0f, 0.1f * glow.maxSpeed + 0.001f);
		p.Run(0.9f);
		Assert.Equal(glow.restPosition, glow.transform.position);
		Assert.Empty(Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING));
		// The missed breath adds nothing, so the score is still the first haul.
		Assert.Equal(haul, WinConController.CurrScore());
		Until(p, () => BreathController.S_GetState() == States.WAITDROP);
		Assert.Equal(4, Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING).Length);
	}

	[Fact]
	public void ANewSpawnCullsTheOrbsStillWaiting() {
		Player p = Play("SailRepair");
		p.Run(0.5f);
		OrbController[] old = Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING);
		Assert.Equal(2, old.Length);
		// The two orbs spawned at start are replaced. Unity's == null is true for the destroyed
		// ones.
		UnityEngine.Object.FindObjectOfType<OrbSpawnerController>().StartSpawn(0f);
		p.Run(1.5f);
		Assert.All(old, o => Assert.True(o == null));
		Assert.Equal(2, Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING).Length);
	}

	[Fact]
	public void TheExhaleScoreIsTheOrbsTimesTheMultiplierRoundedUpAndAShortPressScoresNothing() {
		Player p = Play("SailRepair");
		Until(p, () => BreathController.S_GetState() == States.WAITDROP);
		// A 0.3 s press leaves the game in WAITDROP and shows no exhale score.
		p.Do("press 540 300"); p.Run(0.3f); p.Do("release"); p.Run(0.5f);
		Assert.Equal(States.WAITDROP, BreathController.S_GetState());
		Assert.Null(Text("ExhaleScore"));
		WinConController.IncreaseScoreMultiplier(0.5f);
		// Each orb scores 1 x 1.5, rounded up to 2.
		int orbs = Breath(p, States.WAITDROP) / 2;
		Assert.Equal(2 * orbs, WinConController.CurrScore());
		Until(p, () => Text("MultiplierFx(Clone)") == "x1.5");
		// The exhale label rounds up the whole haul, not each orb. For example, 3 orbs show
		// ceil(4.5) = 5, while the total score gains 6.
		Until(p, () => Text("ExhaleScore") == Mathf.CeilToInt(orbs * 1.5f).ToString());
	}

	[Fact]
	public void ThePlayTimerShowsWholeSecondsAndAResetCountsAgainFromZero() {
		Player p = Play("SailRepair");
		// m m : s s; a digit not yet set shows its first frame, 0.
		Func<string> clock = () => string.Concat(new[] { "Digit0", "Digit1", "Digit2", "Digit3" }.Select(d => GameObject.Find(d).GetComponent<SpriteRenderer>().sprite?.name ?? "0"));
		p.Run(5.1f);
		Assert.Equal("0005", clock());
		// The reset restarts the count, so 2.1 s later the clock reads 0002.
		UnityEngine.Object.FindObjectOfType<TimerController>().SetStartTimer(true, true);
		p.Run(2.1f);
		Assert.Equal("0002", clock());
	}

	[Fact]
	public void OnEndYesReplaysAndOnEndNoGoesToLevelSelectAfterTheFirstRun() {
		Player p = Play("SailRepair");
		// Clearing IsFirstTime sends OnEndNo to LevelSelect instead of EndingScene.
		PlayerPrefs.SetInt("IsFirstTime", 0);
		SailRepairController first = UnityEngine.Object.FindObjectOfType<SailRepairController>();
		p.Do("call SailRepairController.OnEndYes"); p.Run(0.1f);
		Assert.Equal("SailRepair", Application.loadedLevelName);
		// The reload destroys the old controller, which then compares equal to null, and builds a
		// new one.
		Assert.True(first == null && UnityEngine.Object.FindObjectOfType<SailRepairController>() != null);
		p.Do("call SailRepairController.OnEndNo"); p.Run(0.1f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}
}

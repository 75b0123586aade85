/*
 * Plays PopperGame with a 3 s calibrated inhale and a fixed Random seed, so the same script gives
 * the same hauls on every run. Breath waits for the START state, presses on the first waiting orb,
 * drags the glow over each waiting orb and releases once the given hold has passed. It counts the
 * orbs being taken before it releases. Until, Shown, Orbs and Finger come from SailRepairTests.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using States = BreathController.GameStates;
using static SailRepairTests;

public class PopperGameTests {
	static Player Play() {
		Player p = new Player();
		BreathingCalculator.SetCalibratedTime(3f);
		// The fixed seed keeps the run repeatable, and the exact hauls of 2, 4, 8 and 12 asserted
		// below rely on that.
		Random.seed = 17;
		p.Start("PopperGame");
		return p;
	}

	/// <summary>
	/// Rocks are counted by their colliders' clone name, so only spawned rock instances count.
	/// </summary>
	static int Rocks() { return Object.FindObjectsOfType<BoxCollider2D>().Count(b => b.name == "Rock(Clone)"); }

	/// <summary>One breath from the start state: press, steer the glow over each orb waiting, release after that many seconds; the orbs it took.</summary>
	static int Breath(Player p, float seconds) {
		Until(p, () => BreathController.S_GetState() == States.START);
		p.Run(0.3f);
		OrbController[] orbs = Orbs(OrbController.STATE.READY, OrbController.STATE.SPAWNING);
		Finger(p, "press", orbs[0].transform.position);
		p.Run(0.6f);
		// A destroyed orb is false in Unity's bool test, so it is skipped, but its 0.1 s still
		// passes to keep the timing.
		foreach (OrbController orb in orbs) { if (orb) Finger(p, "move", orb.transform.position); p.Run(0.1f); }
		// The wait is 0.6 s after the press and 0.1 s per orb, and the rest makes up the hold. For
		// example, a 3 s hold over 4 orbs is 0.6 + 0.4 + 2.0.
		p.Run(seconds - 0.6f - 0.1f * orbs.Length);
		// Orbs are counted while the press is still held, so an orb taken at release is not
		// counted.
		int taken = Orbs(OrbController.STATE.ABSORBING, OrbController.STATE.HIDING).Length;
		p.Do("release");
		p.Run(Player.FrameTime);
		return taken;
	}

	[Fact]
	public void TheGlowTakesTheOrbsItIsSteeredOverTheHaulsGrowRocksComeFromTheFifthBreathAndTheEndScreenReplaysOrGoesOn() {
		Player p = Play();
		int score = 0;
		// The loop allows at most eight breaths, and rocks appear only from the fifth. The first
		// four hauls total 2 + 4 + 8 + 12 = 26, which leaves 24 cats.
		for (int breath = 1; !Shown("EndScreen"); breath++) {
			Assert.True(breath <= 8);
			Assert.Equal(breath > 4, Rocks() > 0);
			int taken = Breath(p, 3f);
			if (breath <= 4) Assert.Equal(new[] { 2, 4, 8, 12 }[breath - 1], taken);
			Assert.Equal(score += taken, WinConController.CurrScore());
			Assert.EndsWith("Cats Left: " + (50 - score), Object.FindObjectOfType<GUIText>().text);
			Until(p, () => BreathController.S_GetState() == States.START);
			// The HUD bar fills as score over 50 and is capped at 1. For example, 26 gives 0.52.
			Assert.Equal(Mathf.Min(1f, score / 50f), GameObject.Find("hudBar").transform.localScale.x, 3);
		}
		Assert.True(score >= 50 && Shown("EndYes") && Shown("EndNo"));

		// OnEndYes replays with the score at 0. OnEndNo on the first run opens EndingScene and
		// clears IsFirstTime. After that, OnEndNo goes to LevelSelect.
		p.Do("call LvlCatBController.OnEndYes"); p.Run(0.1f);
		Assert.Equal(0, WinConController.CurrScore());
		Assert.False(Shown("EndScreen"));
		p.Do("call LvlCatBController.OnEndNo"); p.Run(0.1f);
		Assert.Equal("EndingScene", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("IsFirstTime"));
		p.Start("PopperGame");
		p.Do("call LvlCatBController.OnEndNo"); p.Run(0.1f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}

	[Fact]
	public void TheReleaseIsRatedPerfectGreatOrGoodByHowFarItMissesTheInhaleEarlyOrLateAndFarOffShowsNone() {
		Player p = Play();
		Animator[] rings = new[] { "Perfect", "Great", "Good" }.Select(n => GameObject.Find(n).GetComponent<Animator>()).ToArray();
		// Held against the 3 s inhale: 0 s off, 0.27 s late, 0.43 s early, 1 s early.
		foreach ((float held, int shown) in new[] { (3f, 0), (3.275f, 1), (2.575f, 2), (2f, -1) }) {
			Breath(p, held);
			// Only the ring at index shown has its Start flag set. The -1 for the 1 s early
			// release matches none of the rings.
			Assert.Equal(Enumerable.Range(0, 3).Select(i => i == shown), rings.Select(a => a.GetBool("Start")));
			// The flags are reset so the next breath's check sees only its own rating.
			foreach (Animator a in rings) a.ResetTrigger("Start");
		}
	}
}

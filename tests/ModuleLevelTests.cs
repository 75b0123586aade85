/*
 * Plays the breathing module levels with a fixed 3 s calibrated inhale and a seeded random
 * generator, then checks their outcomes at set times. It covers the boat race, scoring and star
 * ratings, hearts and game over, storm clouds that must be crossed from a marked side, junk and
 * tornadoes, border enemies, and the blocker level's logs and orbs. Each test scripts its presses
 * and releases and advances the scene by cumulative run times. It then inspects scene objects,
 * found by name or type, along with the static score and state calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ModuleLevelTests {
	/// <summary>A module level with a 3 s inhale and the random numbers seeded.</summary>
	static Player Play(string scene, string input) {
		Player player = new Player(input);
		// A 3 s inhale and seed 1 put every breath window and spawn at the same time on each run.
		BreathingCalculator.SetCalibratedTime(3f);
		Random.seed = 1;
		player.Start(scene);
		return player;
	}

	/// <summary>
	/// Returns every active object with exactly this name, clones included; FindObjectsOfType does
	/// not return inactive ones.
	/// </summary>
	static GameObject[] All(string name) { return Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray(); }

	static int FullHearts() { return Object.FindObjectOfType<HeartContainer>().GetComponentsInChildren<SpriteRenderer>().Count(s => s.sprite.name == "HeartFull"); }

	/// <summary>
	/// GameObject.Find sees only active objects, so this is true while the end panel shows.
	/// </summary>
	static bool Ended() { return GameObject.Find("EndPanel") != null; }

	// Three 3.5 s breaths, the finger high up the screen; each next breath starts as soon as the previous one allows.
	const string Boards = "0.5 gui 1 to 1; 6 press 540 1500; 9.5 release; 18 press 540 1500; 21.5 release; 30 press 540 1500; 33.5 release";

	[Fact]
	public void TheBoatFollowsTheFingerToTheTimedFinishEachBoardIsScoredAndTheLevelEndsAfterItsBoardsAndTheMenuStartsAFreshGame() {
		// Boards holds the finger at y 1500 for 6–9.5 s, 18–21.5 s and 30–33.5 s; the menu at 42 s
		// comes after the level has ended.
		Player player = Play("Level_FinishLine", Boards + "; 42 gui Menu; 42.5 gui 1 to 1");
		// Checks fall at 10, 12.8, 41.5, 42.2 and 43.2 s.
		player.Run(10f);
		Assert.Equal(ModuleFinishLine.TYPE.FOLLOW, ModuleFinishLine.gameType);
		Assert.True(GameObject.FindWithTag("Ship").transform.position.y > 1f);
		Assert.True(GameObject.Find("FinishBigCoin").GetComponent<Animator>().GetBool("Pickup"));
		Assert.Equal("100", InfiniteRunTests.Shown("ScoreTop"));
		player.Run(2.8f);
		Assert.True(GameObject.Find("BoardFull").GetComponent<Animator>().GetBool("Start"));
		player.Run(28.7f);
		Assert.False(Ended());
		// At 41.5 s no rounds remain but the end panel has not appeared yet; it shows by 42.2 s.
		Assert.Equal(0, Object.FindObjectOfType<ModuleFinishLine>().roundsLeft);
		player.Run(0.7f);
		Assert.True(Ended());
		Assert.Equal("4300", InfiniteRunTests.Shown("ScoreTop"));
		Assert.True(WinConController.HasWin());
		player.Run(1f);
		// After the menu at 42 s, the score and the win are reset for the new game.
		Assert.Equal(0, WinConController.CurrScore());
		Assert.False(WinConController.HasWin());
	}

	[Fact]
	public void AScreenShakeWhileTheCameraFollowsTheShipKeepsItOnTheShip() {
		Player player = Play("Level_FinishLine", "5 call CameraController.DoScreenShake");
		CameraController.cameraController.follow = GameObject.FindWithTag("Ship").transform;
		player.Run(5.2f);
		// Just past the shake at 5 s, the camera, set to follow the ship, is still below y = -5.
		Assert.True(Camera.main.transform.position.y < -5f);
	}

	[Fact]
	public void AfterTheBoardsJustBreatheEndsPastItsTargetAndTheEndScreenStoresAndShowsTheStars() {
		Player player = Play("Level_JustBreath", Boards + "; 47 call EndGameScreen.OnContinue");
		PlayerPrefs.SetInt("level_Level_JustBreath_Locked", 1);
		int stars = PlayerMetaData.GetStars();
		// At 41.9 s the score is 1450 and the level has ended. The end screen is read at 47 s,
		// when Continue is called, and level select has loaded by 47.9 s.
		player.Run(41.9f);
		Assert.Equal(1450, WinConController.CurrScore());
		Assert.True(Ended());
		player.Run(5.1f);
		Assert.Equal("1450", InfiniteRunTests.Shown("EndScore"));
		Assert.Equal(3, Object.FindObjectOfType<EndGameScreen>().starSpriteGOs.Count(s => s.sprite != null && s.sprite.name == "StarOn"));
		Assert.NotNull(GameObject.Find("Continue"));
		Assert.Equal(stars + 3, PlayerMetaData.GetStars());
		player.Run(0.9f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		LevelPrefabController card = GameObject.Find("Just breathe(Clone)").GetComponent<LevelPrefabController>();
		Assert.Equal("1450", card.scoreText.text);
		Assert.All(card.stars, s => Assert.Equal(card.starOnSprite, s.sprite));
	}

	[Fact]
	public void StarsFollowTheThresholdsAndAWorseRunKeepsTheStoredBest() {
		Player player = Play("Level_FinishLine", "");
		PlayerPrefs.SetInt("level_Level_FinishLine_HiScore", 6000);
		PlayerPrefs.SetInt("level_Level_FinishLine_Rating", 3);
		int stars = PlayerMetaData.GetStars();
		player.Run(0.1f);
		// A screen with no star slots still counts and stores the stars.
		Object.FindObjectOfType<EndGameScreen>().starSpriteGOs = new SpriteRenderer[0];
		// The level's thresholds are 1000, 3000 and 5000.
		int[] ratings = new[] { 999, 1, 2000, 2000 }.Select(points => { WinConController.PingScore(points, false); return EndGameScreen.S_DoEndGameScreen(); }).ToArray();
		// PingScore adds to a running score: 999, 1000, 3000 and 5000 against the thresholds 1000,
		// 3000 and 5000 give 0, 1, 2 and 3 stars.
		Assert.Equal(new[] { 0, 1, 2, 3 }, ratings);
		player.Run(5.3f);
		Assert.Equal(stars + 3, PlayerMetaData.GetStars());
		// 5000 is below the stored 6000, so the best score and rating stay.
		Assert.Equal(6000, PlayerPrefs.GetInt("level_Level_FinishLine_HiScore"));
		Assert.Equal(3, PlayerPrefs.GetInt("level_Level_FinishLine_Rating"));
	}

	[Fact]
	public void LosingAllTheHeartsEndsTheLevelOnTheGameOverPanelWhoseReplayReloadsIt() {
		// Three hits 1.2 s apart during one held breath take all three hearts; replay is pressed
		// at 16 s.
		Player player = Play("Level_FinishLine", "6 press 540 960; 6.5 call PlayerController.PingDamage 1; 7.7 call PlayerController.PingDamage 1; 8.9 call PlayerController.PingDamage 1; 9.5 release; 16 call LvlCombinationBController.OnEndYes");
		player.Run(9f);
		Assert.Equal(0, FullHearts());
		Assert.Null(GameObject.Find("GameOver"));
		// The game-over panel is not up at 9 s but is by 15.5 s; at 16.2 s the replay has restored
		// the hearts and put the state back to the countdown.
		player.Run(6.5f);
		Assert.NotNull(GameObject.Find("GameOver"));
		player.Run(0.7f);
		Assert.Null(GameObject.Find("GameOver"));
		Assert.Equal(3, FullHearts());
		Assert.Equal(BreathController.GameStates.COUNTDOWN, BreathController.S_GetState());
	}

	[Fact]
	public void AStormCloudCrossedFromItsMarkedSideLeavesAndAMissedOneTurnsTimerTargetAndZapsAHeart() {
		// The second cloud's marked side lies left of it: the finger crosses it left to right.
		Player player = Play("Level_StormCloud", "4.5 press 540 960; 7.5 release; 15 press 540 460; 18 release; 25.5 press 540 460; 26.5 move 809 1098; 26.6 move 951 1128; 26.8 move 540 460; 28.5 release");
		// Checks fall at 14.2, 25.1, 26.8 and 29.7 s; the crossing stroke runs from 26.5 s to 26.8
		// s.
		player.Run(14.2f);
		Assert.Single(All("StormCloud(Clone)"));
		player.Run(10.9f);
		StormCloudController[] clouds = Object.FindObjectsOfType<StormCloudController>();
		Assert.Equal(2, clouds.Length);
		player.Run(1.7f);
		// The missed first cloud has turned into a timer target; the second, crossed from its
		// marked side, is dead.
		Assert.True(clouds[0].ttc.enabled);
		Assert.True(clouds[1].dtc.GetIsDead());
		Assert.Equal(3, FullHearts());
		player.Run(2.9f);
		// By 29.7 s the missed cloud has taken a heart.
		Assert.Equal(2, FullHearts());
		// A called spawn repeats the spawners that already spawned.
		MapEnemySpawnerController.S_TrySpawnEnemies(true);
		Assert.Equal(4, Object.FindObjectsOfType<StormCloudController>().Length);
	}

	[Fact]
	public void AStormCloudEnteredFromItsMarkedSideButLeftWronglyIsNotKilledByALaterWrongEntry() {
		// The second cloud's marked side lies left of it, its out side right: in from the left, out downwards, in from below, out to the right.
		Player player = Play("Level_StormCloud", "4.5 press 540 960; 7.5 release; 15 press 540 460; 18 release; 25.5 press 540 460; 26.5 move 810 1100; 26.6 move 540 460; 26.7 move 850 1055; 26.8 move 950 1110; 28.5 release");
		player.Run(25.1f);
		DirectionalTargets second = Object.FindObjectsOfType<StormCloudController>()[1].dtc;
		// 26.9 s falls just after the last move at 26.8 s, once the second, wrong entry is done.
		player.Run(1.8f);
		Assert.False(second.GetIsDead());
	}

	[Fact]
	public void JunkIsHitInItsTimeWindowATornadoTrailsItsSegmentsTheBigOneComesLastAndTheRoundsEndTheLevel() {
		Player player = Play("Level_Tornado", "4.5 press 540 960; 7.5 release; 15 press 137 1741; 18 release; 25.5 press 540 960; 28.5 release; 36 press 540 960; 39 release");
		// Checks fall at 15.2, 15.8, 16.5, 24.2, 34.2, 44.2 and 46.3 s; the press at 15 s hits the
		// junk inside its window.
		player.Run(15.2f);
		TimerTargetController junk = Object.FindObjectOfType<TimerTargetController>();
		Assert.True(junk.enabled);
		player.Run(0.6f);
		Assert.True(junk.GetIsDead());
		player.Run(0.7f);
		Assert.Empty(All("Junk(Clone)"));
		Assert.NotEmpty(All("Explosion(Clone)"));
		Assert.Equal(4, All("TornadoSegment(Clone)").Length);
		player.Run(7.7f);
		Assert.Single(All("Tornado(Clone)"));
		// Four segments exist by 16.5 s and eight by 24.2 s, behind a single tornado.
		Assert.Equal(8, All("TornadoSegment(Clone)").Length);
		EnemyController big = GameObject.Find("BigTornado").GetComponent<EnemyController>();
		Assert.False(big.enabled);
		player.Run(10f);
		// The big tornado is still disabled at 24.2 s and enabled by 34.2 s.
		Assert.True(big.enabled);
		player.Run(10f);
		// A heart is lost by 44.2 s, and the level ends between 44.2 and 46.3 s.
		Assert.Equal(2, FullHearts());
		Assert.False(Ended());
		player.Run(2.1f);
		Assert.True(Ended());
	}

	[Fact]
	public void EnemiesComeFromTheBordersAtThePlayerAKilledOneExplodesAndAContactCostsAHeart() {
		Player player = Play("Level_Enemies", "4.5 press 540 960; 7.5 release; 15 press 540 960; 18 release; 25.5 press 322 859; 28.5 release; 36 press 540 960; 39 release");
		// Checks fall at 13.6, 25.5, 26.5, 29.1 and 44.1 s; the press at 25.5 s kills the first
		// enemy.
		player.Run(13.6f);
		Transform first = All("Enemy(Clone)").Single().transform;
		Assert.True(first.position.x < -5f);
		player.Run(11.9f);
		Assert.True(first.position.x > -2.4f);
		player.Run(1f);
		Assert.True(first.GetComponent<EnemyController>().GetIsDead());
		player.Run(2.6f);
		// Unity's equality reports a destroyed object as null, so this passes once the killed
		// enemy is removed.
		Assert.True(first == null);
		Assert.Single(All("Explosion(Clone)"));
		Assert.Equal(3, FullHearts());
		player.Run(15f);
		Assert.Equal(2, FullHearts());
		// The later contact costs one heart, and life then reads 990.
		Assert.Equal(990, PlayerController.GetLife());
	}

	[Fact]
	public void JunkHomesInOnTheShipWhereverItSits() {
		Player player = Play("Level_Tornado", "4.5 press 540 960; 7.5 release");
		// The ship is moved before any frame runs. By 14.4 s the junk's one-second path points
		// mostly right, with an x component above 0.8 of the unit vector.
		GameObject.FindWithTag("Player").transform.position = new Vector3(4f, 4f, 0f);
		player.Run(13.4f);
		Transform junk = All("Junk(Clone)").Single().transform;
		Vector3 from = junk.position;
		player.Run(1f);
		Assert.True((junk.position - from).normalized.x > 0.8f);
	}

	[Fact]
	public void AnEnemyFrozenInTheHitboxAtTheEndOfTheInhaleMovesOnOnceThePathIsReset() {
		Player player = Play("Level_Enemies", "4.5 press 540 960; 7.5 release; 15 press 540 960; 18 release; 25.5 press 540 1700; 28.2 move 330 860; 28.5 release");
		// 28.4 s is after the finger reaches x 330 at 28.2 s and before the release at 28.5 s that
		// ends the inhale; the leftmost enemy is the one held there.
		player.Run(28.4f);
		Transform first = All("Enemy(Clone)").Select(e => e.transform).OrderBy(t => t.position.x).First();
		Vector3 frozen = first.position;
		player.Run(3f);
		// Three seconds on, it has moved more than 0.2 units right.
		Assert.True(first.position.x > frozen.x + 0.2f);
	}

	[Fact]
	public void OrbsCollectedSetTheNextRoundsOrbsLogsCrossTheShipFromTheFourthBreathAndTheRoundsEndTheLevel() {
		Player player = Play("Level_Blocker", "4.5 press 540 960; 7.5 release; 15 press 215 989; 15.8 move 703 1421; 18 release; 25.5 press 540 960; 28.5 release; 36 press 540 960; 39 release; 46.5 press 540 960; 49.5 release");
		player.Run(4.5f);
		Transform log = All("Log(Clone)").Single().transform;
		float x = log.position.x;
		player.Run(1f);
		// The log seen at 4.5 s moves 2 units left in the next second, checked to one decimal
		// place.
		Assert.Equal(-2f, log.position.x - x, 1);
		Assert.Equal(2, FullHearts());
		player.Run(10.6f);
		// By 16.1 s the orbs swept by the 15 s press and the 15.8 s move have scored 2.
		Assert.Equal(2, WinConController.CurrScore());
		player.Run(7.5f);
		// By 23.6 s the next round shows four orbs.
		Assert.Equal(4, All("Orb(Clone)").Length);
		player.Run(20.3f);
		// One log at 43.9 s and two by 44.2 s; by 56.8 s one heart is left and the level has
		// ended.
		Assert.Single(All("Log(Clone)"));
		player.Run(0.3f);
		Assert.Equal(2, All("Log(Clone)").Length);
		player.Run(12.6f);
		Assert.Equal(1, FullHearts());
		Assert.True(Ended());
	}
}

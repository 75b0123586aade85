/*
 * Plays Level_Infinite from the start screen through scripted breaths: the countdown, the breath
 * states, ratings, coins, sinking, the end screen and replay, and the order in which the fixed and
 * category spawners bring boards. Play is shared with BoardElementTests; it seeds prefs as a
 * returning player on version 1.0 with a 3 s inhale before Start. Shown returns null when no Text
 * of that name exists, so a missing label and an empty one can be told apart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using States = BreathController.GameStates;

public class InfiniteRunTests {
	// The finger takes the boat up to the Play pickup; the level starts at 4.47 s and the first exhale is awaited from 12.5 s.
	const string ToPlay = "0.5 press 540 1100; 3 release; ";

	/// <summary>A returning player with a 3 s inhale in Level_Infinite (or its variant), with the input given.</summary>
	internal static Player Play(string input, string scene = "Level_Infinite") {
		Player player = new Player(input);
		// Prefs are seeded after the Player is made and before Start, the same order BootTests
		// uses.
		PlayerPrefs.SetInt("IsFirstTime", 0);
		PlayerPrefs.SetString("AppVersion", "1.0");
		BreathingCalculator.SetCalibratedTime(3f);
		player.Start(scene);
		return player;
	}

	internal static string Shown(string name) {
		Text t = Object.FindObjectsOfType<Text>().FirstOrDefault(x => x.name == name);
		return t == null ? null : t.text;
	}

	static States State() { return BreathController.S_GetState(); }

	[Fact]
	public void TheBoatSwimsToPlayAndTheStartScreenScrollsAwayIntoTheCountdown() {
		Player player = Play(ToPlay);
		GameStarter gs = Object.FindObjectOfType<GameStarter>();
		Transform ship = GameObject.FindWithTag("Ship").transform;
		player.Run(1.5f);
		// At 1.5 s, while the finger is held, the ship has risen above -5.
		Assert.True(ship.position.y > -5f);
		Assert.True(gs.swipeFingerUp.activeInHierarchy);
		player.Run(1.5f);
		Assert.False(gs.swipeFingerUp.activeSelf);
		Assert.True(gs.bigPlayImg.activeSelf);
		Assert.Equal(States.READY, State());
		player.Run(2f);
		Assert.False(gs.gameObject.activeSelf);
		Assert.Equal(States.COUNTDOWN, State());
		// By 5 s the start screen has gone and the countdown shows 3.
		Assert.Equal("3", Shown("Countdown"));
	}

	[Fact]
	public void AFullExhaleCollectsTheCoinsWithTheMultiplierIsRatedPerfectAndAFlickDodgesTheRock() {
		// The move to x = 840 just before the 16.6 s release is the flick that dodges the rock.
		Player player = Play(ToPlay + "12.6 press 540 800; 16.53 move 840 800; 16.6 release");
		int breaths = SessionDataManager.GetSessionBreath();
		// The inhale lasts the calibrated 3 s, the hold a third of it, and the exhale waits for the press.
		foreach (var step in new[] { (8.7f, States.RISE), (2.7f, States.RISE), (0.3f, States.HOLD), (0.7f, States.HOLD), (0.2f, States.WAITDROP), (4.1f, States.LOWHOLD) }) {
			player.Run(step.Item1);
			Assert.Equal(step.Item2, State());
		}
		Assert.True(GameObject.FindObjectsOfType<Text>().Any(t => t.name == "Perfect"));
		Assert.Equal("10", Shown("Coins"));
		Assert.Equal("x3.5", Shown("Multiplier"));
		Assert.Equal(breaths + 1, SessionDataManager.GetSessionBreath());
		player.Run(2.7f);
		Assert.Equal(States.RISE, State());
		// At 19.4 s the next rise has begun; the flick moved the ship right past x = 1 and it
		// still has all three lives.
		Assert.True(GameObject.FindWithTag("Ship").transform.position.x > 1f);
		Assert.Equal(3, PlayerBoatMovement.s_health);
		Assert.Equal("14", Shown("Distance"));
	}

	[Fact]
	public void TheBoardWaitsForALatePressAndItsCoinsComeOnlyWithTheExhale() {
		// The press comes at 16 s, 3.5 s after the exhale is first awaited.
		Player player = Play(ToPlay + "16 press 540 800; 20 release");
		player.Run(15.9f);
		Assert.Equal(States.WAITDROP, State());
		// At 15.9 s the board is still waiting and the coin text is empty.
		Assert.Equal("", Shown("Coins"));
		player.Run(3.6f);
		// The coins come only after the press, by 19.5 s.
		Assert.Equal("10", Shown("Coins"));
	}

	[Fact]
	public void AReleaseIsRatedAgainstTheExhaleTimeAndOneTooShortIsRefused() {
		// A 3.6 s exhale, then a 0.2 s press, then a 2 s one.
		Player player = Play(ToPlay + "12.6 press 540 800; 16.2 release; 22.3 press 540 800; 22.5 release; 22.8 press 540 800; 24.8 release");
		LvlCombinationBController lcbc = Object.FindObjectOfType<LvlCombinationBController>();
		player.Run(16.3f);
		// At 16.3 s the 3.6 s exhale has been rated 2, shown as Good.
		Assert.Equal(2, lcbc.breathRating);
		Assert.Equal("Good!", Shown("Good"));
		player.Run(6.3f);
		Assert.Equal(States.WAITDROP, State());
		// At 22.6 s the 0.2 s press has been refused: the state still waits and only one press is
		// counted.
		Assert.Equal(1, lcbc.GetTimesPressed());
		player.Run(2.3f);
		Assert.Equal(States.LOWHOLD, State());
		Assert.Equal(2, lcbc.GetTimesPressed());
		// The 2 s press is accepted, moving the state to LOWHOLD, but is rated -1.
		Assert.Equal(-1, lcbc.breathRating);
	}

	[Fact]
	public void ThreeRocksSinkTheBoatTheEndScreenShowsTheRunAndReplayKeepsTheBest() {
		Player player = Play(ToPlay + "12.6 press 540 800; 16.6 release; 23 press 540 800; 27 release; 33.4 press 540 800; 37.4 release; 43 call NewEndScreen.OnReplay");
		player.Run(18.5f);
		// At 18.5 s one rock has hit and the multiplier is back at x1.
		Assert.Equal(2, PlayerBoatMovement.s_health);
		Assert.Equal("x1", Shown("Multiplier"));
		player.Run(24f);
		Assert.Equal(0, PlayerBoatMovement.s_health);
		Assert.Equal("43m", Shown("Dist"));
		Assert.Equal("Best: 43m", Shown("Top"));
		// By 42.5 s the third hit has sunk the boat and the end screen shows the run.
		Assert.Equal("30x", Shown("CoinsWon"));
		Assert.False(string.IsNullOrEmpty(Shown("Tip")));
		player.Run(1.5f);
		// The stored best keeps the unrounded 43.2, while the text shows 43m.
		Assert.Equal(43.2f, PlayerPrefs.GetFloat("lastBest_Level_Infinite"), 2);
		Assert.Equal("Best: 43m", Shown("BestText"));
		GameStarter gs = Object.FindObjectOfType<GameStarter>();
		Assert.True(gs.swipeFingerUp.activeSelf);
		player.Run(3.5f);
		Assert.False(gs.swipeFingerUp.activeSelf);
		player.Run(10f);
		// After the 43 s replay the start screen's finger shows, is hidden at 47.5 s and shows
		// again at 57.5 s.
		Assert.True(gs.swipeFingerUp.activeSelf);
	}

	[Fact]
	public void TheLevelsEndScreenCallReachesNewEndScreen() {
		Player player = Play("");
		player.Run(0.1f);
		EndGameScreen.S_DoEndGameScreen();
		player.Run(2.1f);
		Assert.Equal("0m", Shown("Dist"));
		Assert.Equal("0x", Shown("CoinsWon"));
	}

	/// <summary>The input of n short breaths, 5.1 s apart, each bringing one board.</summary>
	static string ShortBreaths(int n) {
		string input = ToPlay;
		// Each breath is a 0.6 s press, 5.1 s after the last.
		for (int i = 0; i < n; i++) input += System.FormattableString.Invariant($"{12.6f + 5.1f * i} press 540 800; {13.2f + 5.1f * i} release; ");
		return input;
	}

	/// <summary>The names of the n boards that n short breaths bring.</summary>
	static string Boards(Player player, int n) {
		// The first board is read at 13.3 s, just after the first release, then one more every 5.1
		// s; "(Clone)" is stripped so plain board names compare.
		player.Run(13.3f);
		string order = ModuleFinishLine.currBoardName;
		for (int i = 1; i < n; i++) {
			player.Run(5.1f);
			order += " " + ModuleFinishLine.currBoardName;
		}
		return order.Replace("(Clone)", "");
	}

	[Fact]
	public void TheFixedSpawnerGivesTheTutorialOnceThenTheBaseBoardsTheBossPackAndThePool() {
		Player player = Play(ShortBreaths(7), "Level_Infinite_Fixed");
		Assert.Equal("Tutorial_1 Coins_A Coins_B Pack_1 Rocks_A Rocks_B Rocks_A", Boards(player, 7));
		// The tutorial board is recorded as done in prefs after it has come once.
		Assert.Equal(1, PlayerPrefs.GetInt("hasdoneTutorial_0"));
	}

	[Fact]
	public void ABossPackForTheHardestLevelComesAfterEachOfItsQuotasAndTheHardestPoolGoesOnAfterIt() {
		Player player = Play(ShortBreaths(9), "Level_Infinite_Fixed");
		// Setting the first boss pack to difficulty 1 makes it come after each quota of the
		// level's boards.
		Object.FindObjectOfType<InfiniteRunnerSpawner>().bossPacks[0].difficulty = 1;
		Assert.Equal("Tutorial_1 Coins_A Coins_B Rocks_A Rocks_B Pack_1 Rocks_A Rocks_B Pack_1", Boards(player, 9));
		// Level_Infinite's spawner by category, with one board a level and both packs after the element boards, the hardest.
		player = Play(ShortBreaths(8));
		Random.seed = 1; // picks that the boat outlives: some sink it on unshielded boards, and the run ends
		InfiniteRunnerSpawnerCat s = Object.FindObjectOfType<InfiniteRunnerSpawnerCat>();
		// One board per level, so the sequence reaches the boss packs within eight boards.
		s.firstSpawnNum = s.subPools[0].spawnNum = s.subPools[1].spawnNum = 1;
		foreach (InfiniteRunnerSpawnerCat.BossPack bp in s.bossPacks) bp.difficulty = 2;
		string[] boards = Boards(player, 8).Split(' ');
		// The \1 back-reference requires the pair to be a boss board followed by that same board's
		// _2 version.
		Assert.Matches("^(Boss|Head) \\1_2$", boards[3] + " " + boards[4]);
		// Between the two pairs comes a board from the hardest pool.
		Assert.Contains(boards[5], s.subPools[1].pool.Select(b => b.name));
		Assert.Matches("^(Boss|Head) \\1_2$", boards[6] + " " + boards[7]);
	}
}

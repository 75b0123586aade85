/*
 * Plays Level_Infinite with scripted breaths and checks what each kind of board does to the boat,
 * the coin count and the objects in the scene. Play builds one input script in which the next
 * board is picked by name shortly before each breath, then hands it to InfiniteRunTests.Play,
 * which seeds a returning player with a 3 s inhale. Each test advances the player in chunks with
 * Run and asserts between chunks, so the time of an assert is the sum of the Run calls before it.
 * Boat and Coins look up the boat and the coin text again on each call rather than keeping them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BoardElementTests {
	/// <summary>
	/// A returning player with a 3 s inhale in Level_Infinite who picks the next board by name before each breath, as the
	/// side menu's board list does, and breathes out on cue: the boards spawn at 11.6 s and then every 10.4 s.
	/// </summary>
	static Player Play(params string[] boards) {
		// This first press and release only takes the boat up to the Play pickup; the board picks
		// and breaths follow it.
		string input = "0.5 press 540 1100; 3 release; ";
		for (int i = 0; i < boards.Length; i++)
			input += FormattableString.Invariant($"{5 + 10.4f * i} call InfiniteRunnerSpawnerCat.SetNextPrefabSpawn {boards[i]}; {12.6f + 10.4f * i} press 540 800; {16.6f + 10.4f * i} release; ");
		return InfiniteRunTests.Play(input);
	}

	static PlayerBoatMovement Boat() { return GameObject.FindWithTag("Ship").GetComponent<PlayerBoatMovement>(); }

	/// <summary>
	/// First throws if no Text named Coins is in the scene, so a renamed coin label fails the test
	/// here rather than in the assert.
	/// </summary>
	static string Coins() { return Object.FindObjectsOfType<Text>().First(t => t.name == "Coins").text; }

	[Fact]
	public void GoldCoinsPassTheChainOnAHeartGivesALifeBackAndTheFryIsCountedForLevelSelect() {
		Player player = Play("Gold");
		player.Run(13.4f);
		// At 13.4 s the boat has lost one of its three lives on the board; the heart picked up by
		// 15.1 s brings it back to 3.
		Assert.Equal(2, Boat().GetHealth());
		player.Run(1.7f);
		// Gold coins pay 300 at x1, x2 and x3 as each turns the next gold.
		Assert.Equal("18", Coins());
		Assert.Equal(3, Boat().GetHealth());
		player.Run(1.6f);
		// By 16.7 s all the gold coins in the chain have been taken, giving 40.
		Assert.Equal("40", Coins());
		Assert.True(PickupFry.hasPickedUp);
		// The fry count is read back from PlayerPrefs only after LevelSelect has loaded, which the
		// 0.1 s run below allows.
		Application.LoadLevel("LevelSelect");
		player.Run(0.1f);
		Assert.Equal(1, PlayerPrefs.GetInt("casta_Fry"));
	}

	[Fact]
	public void UnderwaterTheAboveWaterRockAndReefPassAndTheSwapperTurnsTheRockIntoACoinAndTheCoinIntoARock() {
		Player player = Play("Whale");
		PlayerBoatMovement boat = Boat();
		player.Run(14.4f);
		// At 14.4 s the boat is underwater, unhurt, and sitting at a depth of about -6.
		Assert.True(boat.IsUnderwater());
		Assert.Equal(3, boat.GetHealth());
		// The precision argument of 1 compares the two values rounded to one decimal place.
		Assert.Equal(-6f, boat.transform.position.y, 1);
		player.Run(1f);
		Assert.Equal("2", Coins());
		player.Run(0.6f);
		// At 16.0 s a reef obstacle that reaches underwater costs a life.
		Assert.Equal(2, boat.GetHealth());
		player.Run(5f);
		// By 21.0 s the boat has surfaced again.
		Assert.False(boat.IsUnderwater());
	}

	[Fact]
	public void AStormCloudHurtsOnceTheShieldBubbleKeepsTheNextOffAndClearsItThenASlidingRockHits() {
		Player player = Play("Clouds");
		PlayerBoatMovement boat = Boat();
		player.Run(14.2f);
		// At 14.2 s the first storm cloud has cost one life.
		Assert.Equal(2, boat.GetHealth());
		player.Run(0.4f);
		// At 14.6 s the shield bubble has made the boat invulnerable.
		Assert.True(boat.IsInvul());
		player.Run(1.6f);
		Assert.Equal(2, boat.GetHealth());
		// At 16.2 s health is unchanged, so the shield absorbed the next cloud and has now
		// expired.
		Assert.False(boat.IsInvul());
		// Sorting by height gives a stable index: the lower cloud keeps its sprite while the
		// higher one, cleared by the bubble, has it switched off.
		DamageZoneClouds[] clouds = Object.FindObjectsOfType<DamageZoneClouds>().OrderBy(c => c.transform.position.y).ToArray();
		Assert.True(clouds[0].spriteFMIO.gameObject.activeSelf);
		Assert.False(clouds[1].spriteFMIO.gameObject.activeSelf);
		player.Run(0.5f);
		// At 16.7 s the sliding rock takes the second life.
		Assert.Equal(1, boat.GetHealth());
	}

	[Fact]
	public void TheTunnelPaysItsBonusTheGreedyMonsterStealsTheGoblinRunsOffTheKeyOpensTheGateAndTheReefPushesTheBoat() {
		Player player = Play("Tunnel", "Lock");
		PlayerBoatMovement boat = Boat();
		player.Run(15.3f);
		// Start, three pellets and end: 5 x 100 points times 5.
		Assert.Equal("25", Coins());
		player.Run(0.6f);
		// At 15.9 s the greedy monster costs a life and takes 3 from the count, leaving 22.
		Assert.Equal(2, boat.GetHealth());
		Assert.Equal("22", Coins());
		PointsGoblin goblin = Object.FindObjectOfType<PointsGoblin>();
		player.Run(1.4f);
		// By 17.3 s the goblin has run off to the left, past x = -3.
		Assert.True(goblin.transform.position.x < -3f);
		player.Run(6.5f);
		Assert.NotNull(Object.FindObjectOfType<KSKey>());
		player.Run(1f);
		// At 23.8 s the key is still there; by 24.8 s it is used up and only one HardBlocker
		// remains, the gate having opened.
		Assert.Null(Object.FindObjectOfType<KSKey>());
		Assert.Single(Object.FindObjectsOfType<HardBlocker>());
		Assert.Equal(-6f, boat.transform.position.y, 1);
		player.Run(2f);
		// By 26.8 s the reef has pushed the boat from about -6 to below -8.5.
		Assert.True(boat.transform.position.y < -8.5f);
	}

	[Fact]
	public void TheGiantHeadLowersInSpitsAtItsTimingsForTwoRoundsThenDiesDropsAHeartAndRisesOutAndTheRunGoesOn() {
		Player player = Play("Boss", "Boss_2", "Coins_A");
		PlayerBoatMovement boat = Boat();
		player.Run(12.6f);
		Transform head = Object.FindObjectOfType<BossGiantHead>().transform;
		// At 12.6 s the head has lowered to a height of about 9.2.
		Assert.Equal(9.2f, head.position.y, 1);
		player.Run(0.7f);
		Assert.Empty(Object.FindObjectsOfType<ObstacleController>());
		player.Run(1.3f);
		// Nothing is spat at 13.3 s; by 14.6 s two obstacles are out, following the board's
		// timings.
		Assert.Equal(2, Object.FindObjectsOfType<ObstacleController>().Length);
		Assert.Empty(Object.FindObjectsOfType<SimplePickup>());
		player.Run(1.1f);
		// The single pickup appears at 15.7 s, and the boat has taken one hit by then.
		Assert.Single(Object.FindObjectsOfType<SimplePickup>());
		Assert.Equal(2, boat.GetHealth());
		player.Run(11.3f);
		// The second board's list: one more rock hit, then the heart the head drops as it dies.
		Assert.Equal(2, boat.GetHealth());
		// By 27.0 s the head is rising out above a height of 12.
		Assert.True(head.position.y > 12f);
		player.Run(1f);
		Assert.False(BossGiantHead.HasBoss());
		player.Run(5.4f);
		// At 33.4 s the third board, Coins_A, is current, so the run carried on after the boss.
		Assert.Equal("Coins_A(Clone)", ModuleFinishLine.currBoardName);
	}

	[Fact]
	public void WithTheHeadAndNoFinishLineTheBoardStillComesDownOnTheExhale() {
		Player player = Play("Boss");
		// With the finish line removed, the test checks that the board's spline mover still brings
		// it below 0 by 14 s.
		Object.FindObjectOfType<ModuleFinishLine_Ex>().finishLine = null;
		player.Run(14f);
		Assert.True(Object.FindObjectOfType<BoardSplineMover>().transform.position.y < 0f);
	}

	[Fact]
	public void WithoutTimingsTheHeadSpitsItsOwnListFromItsMouthInTurnAndTheEndScreenTakesItAway() {
		Player player = Play("Head");
		player.Run(12.7f);
		// At 12.7 s the head has spat one pickup from its mouth, above 7.5, and no obstacle yet.
		Assert.True(Object.FindObjectsOfType<SimplePickup>().Single().transform.position.y > 7.5f);
		Assert.Empty(Object.FindObjectsOfType<ObstacleController>());
		player.Run(1.4f);
		// At 14.1 s the next item in its list, an obstacle, has come from the mouth in turn.
		Assert.True(Object.FindObjectsOfType<ObstacleController>().Single().transform.position.y > 7.5f);
		EndGameScreen.S_DoEndGameScreen();
		player.Run(2.1f);
		Assert.False(BossGiantHead.HasBoss());
		// 2.1 s after the end screen is called the head is gone, both as the static boss flag and
		// as an object.
		Assert.Null(Object.FindObjectOfType<BossGiantHead>());
	}

	[Fact]
	public void AHeadWithItsOwnListAndTimingsSpitsAllItsListEasesItsAimOntoEachTargetAndWithTheTimingsSpentDiesAsItsSecondRoundStarts() {
		Player player = Play("Boss", "Coins_A");
		// Edits the Boss board held in the spawner's boss packs before it comes up; the true
		// argument lets GetComponentInChildren find the head even on inactive objects.
		BossGiantHead head = Object.FindObjectOfType<InfiniteRunnerSpawnerCat>().bossPacks.SelectMany(p => p.boards).First(b => b.name == "Boss").GetComponentInChildren<BossGiantHead>(true);
		head.bst.moveToTarget.squared = true;
		head.spitGOs = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			// Three inactive "Own" objects with colliders become the head's own spit list;
			// SetParent with false keeps each at the head's local origin.
			head.spitGOs[i] = new GameObject("Own", typeof(BoxCollider2D));
			head.spitGOs[i].SetActive(false);
			head.spitGOs[i].transform.SetParent(head.transform, false);
		}
		player.Run(17f);
		// The timings' last move takes the aim down to 5.5 below the head by the exhale's end.
		Assert.Equal(-5.5f, Object.FindObjectOfType<MoveToTarget>().transform.localPosition.y, 1);
		// All three own objects have been spat by 17 s.
		Assert.Equal(3, Object.FindObjectsOfType<BoxCollider2D>().Count(c => c.name == "Own"));
		player.Run(6f);
		// At 23 s the head is still alive while the first round plays out.
		Assert.True(BossGiantHead.HasBoss());
		// Nothing of its timings is left for the second board, so that round ends at once and the head dies and rises out.
		player.Run(2.5f);
		Assert.False(BossGiantHead.HasBoss());
	}

	[Fact]
	public void ACoinRainWhoseAreaIsAChildColliderDropsItsCoinsInsideThatArea() {
		// An empty script: no board is picked or breathed through, so only the rain made here
		// drops pickups.
		Player player = InfiniteRunTests.Play("");
		RandomPrefabSpawner rain = new GameObject("Rain").AddComponent<RandomPrefabSpawner>();
		GameObject area = new GameObject("Area", typeof(BoxCollider2D));
		area.transform.SetParent(rain.transform, false);
		area.transform.localPosition = new Vector3(3, 5, 0);
		// The area is a 0.5 by 0.5 box centred at (3, 5), three right and five up from the rain's
		// origin.
		area.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
		rain.prefabs = new[] { Engine.Prefab(new GameObject("Drop", typeof(SimplePickup))) };
		player.Run(1f);
		SimplePickup[] drops = rain.GetComponentsInChildren<SimplePickup>();
		Assert.NotEmpty(drops);
		// A 0.8 limit leaves room beyond the box's half-diagonal of about 0.35 around its centre.
		Assert.All(drops, d => Assert.True(Vector3.Distance(d.transform.position, new Vector3(3, 5, 0)) < 0.8f));
	}
}

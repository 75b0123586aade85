using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameClassTests {
	static Player Level() {
		Player player = new Player();
		player.Start("Level_Infinite");
		return player;
	}

	static PlayerBoatMovement Boat() {
		GameObject go = new GameObject("Boat", typeof(BoxCollider2D), typeof(Rigidbody2D));
		go.tag = "Ship";
		return go.AddComponent<PlayerBoatMovement>();
	}

	static ObstacleController Obstacle(bool aboveWater = true, bool underWater = true) {
		GameObject go = new GameObject("Rock", typeof(BoxCollider2D));
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		ObstacleController oc = go.AddComponent<ObstacleController>();
		oc.aboveWater = aboveWater;
		oc.underWater = underWater;
		return oc;
	}

	[Fact]
	public void AnObstacleHitsTheBoatOnceThenTheBoatIsInvulnerableForASecond() {
		Player player = Level();
		PlayerBoatMovement boat = Boat();
		Obstacle();
		player.Run(0.2f);
		Assert.Equal(2, boat.GetHealth());
		Assert.Equal(2, PlayerBoatMovement.s_health);
		Obstacle();
		player.Run(0.5f);
		Assert.Equal(2, boat.GetHealth());
		player.Run(0.7f);
		Assert.Equal(1, boat.GetHealth());
	}

	[Fact]
	public void UnderwaterTheBoatPassesAboveWaterObstacles() {
		Player player = Level();
		PlayerBoatMovement boat = Boat();
		player.Run(0.1f);
		boat.SetBoatUnderwater(true);
		Obstacle(aboveWater: true, underWater: false);
		player.Run(0.3f);
		Assert.True(boat.IsUnderwater());
		Assert.Equal(3, boat.GetHealth());
		boat.ResetStatus();
		player.Run(0.3f);
		Assert.Equal(2, boat.GetHealth());
	}

	[Fact]
	public void AShieldRefusesHitsAndASunkBoatTakesNoMoreUntilHealthIsReset() {
		Player player = Level();
		PlayerBoatMovement boat = Boat();
		player.Run(0.1f);
		boat.SetBoatInvul(true);
		Assert.False(boat.PingObstacle(-1));
		boat.SetBoatInvul(false);
		Assert.True(boat.PingObstacle(3));
		Assert.Equal(0, boat.GetHealth());
		player.Run(1.5f);
		Assert.False(boat.PingObstacle(-1));
		boat.AddHealth(1);
		Assert.Equal(0, boat.GetHealth());
		boat.ResetHealth();
		Assert.Equal(3, boat.GetHealth());
	}

	[Fact]
	public void BreathTimingIsRatedPerfectGreatGoodOrNone() {
		Assert.Equal(0, PerfectRingController.EvalDoPerfect(-0.1f));
		Assert.Equal(1, PerfectRingController.EvalDoPerfect(0.3f));
		Assert.Equal(2, PerfectRingController.EvalDoPerfect(-0.45f));
		Assert.Equal(-1, PerfectRingController.EvalDoPerfect(0.5f));
	}

	[Fact]
	public void TheBackKeyFadesOutAShownPromptAndThenSwitchesItOff() {
		Player player = Level();
		GameObject prompt = new GameObject("Prompt");
		GameObject panel = new GameObject("Panel", typeof(Image), typeof(Button), typeof(FadeMeInOut));
		panel.transform.SetParent(prompt.transform);
		PromptController pc = prompt.AddComponent<PromptController>();
		player.Run(0.1f);
		pc.ShowPrompt();
		player.Run(0.6f);
		Assert.Equal(1f, panel.GetComponent<Image>().color.a);
		player.Do("key Escape");
		player.Run(0.6f);
		Assert.False(pc.IsShowing());
		Assert.False(panel.GetComponent<Button>().interactable);
		Assert.Equal(0f, panel.GetComponent<Image>().color.a);
		player.Run(0.6f);
		Assert.False(prompt.activeSelf);
	}

	[Fact]
	public void FadeInThenFadeOutInOneFrameFlashesAndAPartialFadeStopsAtItsTarget() {
		Player player = Level();
		GameObject go = new GameObject("Flash", typeof(SpriteRenderer));
		FadeMeInOut fmio = go.AddComponent<FadeMeInOut>();
		go.SetActive(false);
		player.Run(0.1f);
		fmio.FadeIn(0.3f);
		fmio.FadeOut(0.3f);
		Assert.True(go.activeSelf);
		player.Run(0.3f);
		Assert.Equal(1f, go.GetComponent<SpriteRenderer>().color.a);
		player.Run(0.4f);
		Assert.Equal(0f, go.GetComponent<SpriteRenderer>().color.a);
		Assert.False(go.activeSelf);
		fmio.FadeIn(0.2f, true, 0.7f);
		player.Run(0.4f);
		Assert.Equal(0.7f, go.GetComponent<SpriteRenderer>().color.a, 3);
		Assert.True(fmio.GetIsIn());
		fmio.Reset();
		Assert.Equal(0f, go.GetComponent<SpriteRenderer>().color.a);
		Assert.False(fmio.GetIsIn());
	}
}

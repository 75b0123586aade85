using UnityEngine;

public static partial class Scenes {
	/// <summary>The orb-popping level (LvlCatBController): the finger's path steers the absorber over the orbs, rocks come from the fifth breath, the end screen's choices are OnEndYes and OnEndNo.</summary>
	static void PopperGame() {
		TouchController();
		Transform ui = UI("Tap", "PressHold");
		new GameObject("WinCon").AddComponent<WinConController>().targetScore = 50;
		PlayerController indicator = Indicator(-5);
		PlayerPathController pather = PlayerPath();
		BoxCollider2D sensor = Child(pather, "Sensor", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
		sensor.isTrigger = true;
		sensor.size = new Vector2(0.2f, 0.2f);
		pather.sensor = sensor.gameObject.AddComponent<PlayerPatherSensorController>();
		pather.pdc = Child(pather, "Damager", typeof(BoxCollider2D)).AddComponent<PlayerDamagerController>();
		OrbAbsorber absorber = Absorber(indicator.transform.position);
		ShipGlowController ship = Ship(new Vector3(0, 7, 0));
		ship.gameObject.AddComponent<FlashMe>();
		OrbSpawner(OrbPrefab("Orb"), ship.target, new Vector3(0, 1, 0), new Vector2(7, 4));

		GameObject go = new GameObject("PopperGame", typeof(GUIText));
		LvlCatBController c = go.AddComponent<LvlCatBController>();
		c.shipGO = ship.gameObject;
		c.obstacleSpawners = new[] { Rocks(new Vector3(0, 1, 0), new Vector2(7, 4)) };
		c.playerGlow = Glow(absorber.transform);
		c.perfectFeedbackNew = new[] { Art<AnimatorTriggerer>("Perfect", indicator.transform), Art<AnimatorTriggerer>("Great", indicator.transform), Art<AnimatorTriggerer>("Good", indicator.transform) };
		c.endScreen = Fade("EndScreen", ui);
		Fade("EndYes", c.endScreen.transform, true);
		Fade("EndNo", c.endScreen.transform, true);
		Timer(ui);
		FillArt(c, ui);
		Fill(c);
	}

	/// <summary>The spawner of one or two rocks at a time in that area: "Obstacle"-tagged boxes that stop the path.</summary>
	static ObstacleSpawner Rocks(Vector3 areaCentre, Vector2 areaSize) {
		ObstacleSpawner s = new GameObject("ObstacleSpawner").AddComponent<ObstacleSpawner>();
		GameObject rock = new GameObject("Rock", typeof(SpriteRenderer), typeof(BoxCollider2D));
		rock.tag = "Obstacle";
		rock.GetComponent<BoxCollider2D>().isTrigger = true;
		s.prefabs = new[] { Engine.Prefab(rock) };
		s.blockSpawnNumWeightPool = new[] { 0f, 1f, 1f };
		s.rotRangeMax = 90;
		s.spawnAreas = new[] { Area(s, areaCentre, areaSize) };
		return s;
	}
}

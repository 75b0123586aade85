using System.Linq;
using UnityEngine;

/// <summary>
/// Level_Infinite's element boards: pickups (Gold, Whale), obstacles and hazards (Clouds, Tunnel, Lock) and the
/// two boss packs (Boss with its spawn timings, Head with its own list). Each board is a prefab, laid out along the
/// boat's lane (x 0): a piece at local y meets the boat about (12 + y) / 24 of the way through a prompt exhale.
/// </summary>
public static partial class Scenes {
	/// <summary>Gives the spawner the element boards as a pool after the rocks, and the boss packs, played between the two.</summary>
	static void ElementBoards(InfiniteRunnerSpawnerCat s) {
		GameObject coin = Engine.Prefab(Box<SimplePickup>(null, 0, 0).gameObject), rock = Engine.Prefab(Box<ObstacleController>(null, 0, 0).gameObject);
		s.subPools = s.subPools.Append(new InfiniteRunnerSpawnerCat.PoolEntry { pool = new[] { Gold(coin), Whale(coin, rock), Clouds(), Tunnel(), Lock() } }).ToArray();
		s.bossPacks = new[] { BossPack("Boss", true), BossPack("Head", false) };
	}

	/// <summary>A board prefab's root: it comes in along the spline through its waypoints, then scrolls down past the boat; its Despawner clears it at the next inhale.</summary>
	static GameObject BoardRoot(string name) {
		GameObject b = new GameObject(name, typeof(Rigidbody2D), typeof(BoardData), typeof(Despawner));
		b.GetComponent<Rigidbody2D>().isKinematic = true;
		b.AddComponent<BoardSplineMover>().waypoints = Points(b.transform, 0, 0, 0, 12);
		return b;
	}

	/// <summary>A piece at local (x, y) under parent: a T on a box collider of w x h, a trigger unless solid.</summary>
	static T Box<T>(Transform parent, float x, float y, float w = 0.8f, float h = 0.8f, bool solid = false) where T : Component {
		BoxCollider2D c = Put(typeof(T).Name, parent, x, y, typeof(BoxCollider2D), typeof(T)).GetComponent<BoxCollider2D>();
		c.size = new Vector2(w, h);
		c.isTrigger = !solid;
		return c.GetComponent<T>();
	}

	/// <summary>A rock, three gold-chained coins from templates, a heart, a fry and a short rain of pooled coins.</summary>
	static GameObject Gold(GameObject coin) {
		Transform b = BoardRoot("Gold").transform;
		Box<ObstacleController>(b, 0, -10);
		RaymanCoins rc = Box<RaymanCoins>(null, 0, 0);
		rc.goldPoints = 300; rc.goldMultiplier = 1; rc.addMultiplier = 0.5f;
		rc.silverSprite = Put("Silver", rc.transform, 0, 0, typeof(SpriteRenderer));
		rc.goldSprite = Put("Gold", rc.transform, 0, 0, typeof(SpriteRenderer));
		Engine.Prefab(rc.gameObject);
		TPRRaymanCoins next = null;
		for (int i = 2; i >= 0; i--) {
			TPRRaymanCoins tpr = Put("CoinTemplate", b, 0, 2 * i - 6, typeof(TPRRaymanCoins)).GetComponent<TPRRaymanCoins>();
			tpr.prefab = rc.gameObject; tpr.raymanNext = next;
			next = tpr;
		}
		next.raymanGolded = true;
		PickupLife heart = Box<PickupLife>(b, 0, 2);
		heart.points = 0; heart.addMultiplier = 0;
		Box<PickupFry>(b, 0, 6).appearChance = 1;
		RandomPrefabSpawner rain = Box<RandomPrefabSpawner>(b, 0, 10, 0.3f, 0.5f);
		rain.prefabs = new[] { coin }; rain.useObjPooling = true;
		rain.spawnIntervalMin = rain.spawnIntervalMax = 0.5f; rain.spawnDuration = 1.6f;
		return Engine.Prefab(b.gameObject);
	}

	/// <summary>The whale, a rock and a reef that hurt or block above water only, the swapper, then a swappable rock and coin.</summary>
	static GameObject Whale(GameObject coin, GameObject rock) {
		Transform b = BoardRoot("Whale").transform;
		Box<PowerUpWhale>(b, 0, -10);
		Box<ObstacleController>(b, 0, -6).underWater = false;
		Box<HardBlocker>(b, 0, -3, 3, 0.6f, true).underWater = false;
		PickupSwapper swapper = Box<PickupSwapper>(b, 0, 0);
		swapper.pickupPrefab = coin; swapper.obstaclePrefab = rock;
		Box<ObstacleController>(b, 0, 4).canSwap = true;
		Box<SimplePickup>(b, 0, 8).canSwap = true;
		return Engine.Prefab(b.gameObject);
	}

	/// <summary>A long storm cloud, a shield bubble whose bigger collider covers a second cloud, then a rock sliding into the lane.</summary>
	static GameObject Clouds() {
		Transform b = BoardRoot("Clouds").transform;
		Cloud(b, -7, 8);
		ShieldBubble sb = Box<ShieldBubble>(b, 0, 0, 1.5f, 1.5f);
		sb.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		BoxCollider2D big = sb.gameObject.AddComponent<BoxCollider2D>();
		big.isTrigger = true; big.enabled = false;
		big.offset = new Vector2(0, 4); big.size = new Vector2(3, 9);
		sb.biggerCollider2D = big;
		sb.sprite = Put("Bubble", sb.transform, 0, 0, typeof(SpriteRenderer), typeof(LerpScaler)).GetComponent<LerpScaler>();
		Cloud(b, 4, 2);
		Walker(Box<ObstacleController>(b, -3, 11), 1, 0.64f);
		return Engine.Prefab(b.gameObject);
	}

	static void Cloud(Transform b, float y, float h) {
		DamageZoneClouds cloud = Box<DamageZoneClouds>(b, 0, y, 3, h);
		cloud.gameObject.AddComponent<ObstacleController>();
		cloud.spriteFMIO = Put("CloudSprite", cloud.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
	}

	/// <summary>A points tunnel (start, three pellets, end), a greedy monster, and a goblin that walks across the lane taking a coin.</summary>
	static GameObject Tunnel() {
		Transform b = BoardRoot("Tunnel").transform;
		PointsTunnel tunnel = Box<PointsTunnel>(b, 0, 0, 1, 10);
		tunnel.start = Pellet(Box<PointsTunnelEnd>(tunnel.transform, 0, -4));
		tunnel.middlePoints = Put("Pellets", tunnel.transform, 0, 0);
		for (int i = -1; i <= 1; i++) Pellet(Box<SimplePickup>(tunnel.middlePoints.transform, 0, 2 * i));
		tunnel.end = Pellet(Box<PointsTunnelEnd>(tunnel.transform, 0, 4));
		tunnel.fadeOutOverlay = Put("Overlay", tunnel.transform, 0, 0, typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<FadeMeInOut>();
		tunnel.fadeOutOverlay.gameObject.SetActive(false);
		Box<GreedyMonster>(b, 0, 7.5f, 1.5f, 1.5f).stealScore = 300;
		PointsGoblin goblin = Box<PointsGoblin>(b, -2.5f, 11, 1, 1);
		goblin.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		goblin.stopCollectingOnHit = goblin.runAwayOnHit = true;
		goblin.enterWalker = Walker(goblin, 1, 0.55f);
		goblin.runawayWalker = Walker(goblin, -1, 5);
		goblin.runawayWalker.enabled = false;
		Box<SimplePickup>(b, -1.2f, 11).gameObject.tag = "Pickup";
		return Engine.Prefab(b.gameObject);
	}

	static T Pellet<T>(T c) where T : Component {
		SimplePickup p = c.GetComponent<SimplePickup>() ?? c.gameObject.AddComponent<SimplePickup>();
		p.points = 0; p.addMultiplier = 0;
		return c;
	}

	static MovingObstacle Walker(Component c, float dx, float speed) {
		MovingObstacle m = c.gameObject.AddComponent<MovingObstacle>();
		m.direction = new Vector3(dx, 0, 0); m.speedMin = m.speedMax = speed;
		return m;
	}

	/// <summary>A key that flies off to its lock when touched; the lock swaps the gate in the lane for a coin. A reef blocks the lane after.</summary>
	static GameObject Lock() {
		Transform b = BoardRoot("Lock").transform;
		KSKey key = Box<KSKey>(b, 0, -6);
		key.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		key.sprite = Put("KeySprite", key.transform, 0, 0, typeof(SpriteRenderer));
		key.ww = key.gameObject.AddComponent<WaypointWalker>();
		key.ww.enabled = false;
		key.ksLock = Box<KSLock>(b, 3, -6, 1, 1);
		key.ww.nextWp = Put("LockWaypoint", key.ksLock.transform, 0, 0, typeof(Waypoint)).GetComponent<Waypoint>();
		key.ksLock.closed = new[] { Box<HardBlocker>(b, 0, 2, 3, 0.6f, true).gameObject };
		key.ksLock.opened = new[] { Box<SimplePickup>(b, 0, 2).gameObject };
		key.ksLock.opened[0].SetActive(false);
		Box<HardBlocker>(b, 0, 9, 3, 0.6f, true);
		return Engine.Prefab(b.gameObject);
	}

	/// <summary>
	/// A boss pack of two boards. The first holds the giant head, which stays for both rounds and drops a falling heart when it
	/// dies; with timings its spawn timings release board pieces at fractions of the exhale, else it spits its own list from its
	/// mouth. The second board's adder hands it the list for round two.
	/// </summary>
	static InfiniteRunnerSpawnerCat.BossPack BossPack(string name, bool timings) {
		Transform b = BoardRoot(name).transform, b2 = BoardRoot(name + "_2").transform;
		BossGiantHead head = Put("GiantHead", b, 0, 0, typeof(BossGiantHead)).GetComponent<BossGiantHead>();
		head.stayForRounds = 2;
		head.spawnPos = Put("Mouth", head.transform, 0, -0.5f).transform;
		head.bossAnims = Put("Anims", head.transform, 0, 0, typeof(Animator), typeof(AnimatorTriggerer)).GetComponent<AnimatorTriggerer>();
		head.dieParticles = Put("DieParticles", head.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		PickupLife loot = Box<PickupLife>(head.transform, 0, 0);
		loot.points = 0; loot.addMultiplier = 0;
		Walker(loot, 0, 10).direction = Vector3.down;
		loot.GetComponent<MovingObstacle>().inLocalSpace = false;
		head.dieLoot = loot.gameObject;
		loot.gameObject.SetActive(false);
		if (timings) {
			head.bst = head.gameObject.AddComponent<BossSpawnTimings>();
			head.bst.moveToTarget = Put("Aim", head.transform, 0, 0, typeof(MoveToTarget)).GetComponent<MoveToTarget>();
			head.bst.spitGOs = new[] { At(0.2f, Spit(b, 0, 7, true)), At(0.45f, Spit(b, 2.5f, 13, true)), At(0.7f, Spit(b, 0, 19, false)) };
			Put("Adder", b2, 0, 0, typeof(BSTAdder)).GetComponent<BSTAdder>().goList = new[] { At(0.25f, Spit(b2, 0, 7, true)), At(0.5f, Spit(b2, 0, 13, false)) };
		} else {
			head.spitGOs = new[] { Spit(head.transform, 0, 0, false), Spit(head.transform, 0, 0, true), Spit(head.transform, 0, 0, false) };
			Put("Adder", b2, 0, 0, typeof(BGHAdder)).GetComponent<BGHAdder>().goList = new[] { Spit(b2, 0, 0, true), Spit(b2, 0, 0, false) };
		}
		return new InfiniteRunnerSpawnerCat.BossPack { difficulty = 1, boards = new[] { Engine.Prefab(b.gameObject), Engine.Prefab(b2.gameObject) } };
	}

	/// <summary>A hidden rock or coin at local (x, y) under parent, for a boss to release.</summary>
	static GameObject Spit(Transform parent, float x, float y, bool rock) {
		GameObject go = rock ? Box<ObstacleController>(parent, x, y).gameObject : Box<SimplePickup>(parent, x, y).gameObject;
		go.SetActive(false);
		return go;
	}

	static BossSpawnTimings.SpitTimings At(float timing, GameObject go) { return new BossSpawnTimings.SpitTimings { gameObject = go, timing = timing }; }
}

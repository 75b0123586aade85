using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>The level select: a carousel of level cards (the first the GAD-7 card, as GAD7Pos says), the padlock, page pips, star count and castaway.</summary>
	static void LevelSelect() {
		TouchController();
		LevelSelectController lsc = new GameObject("Levels").AddComponent<LevelSelectController>();
		lsc.levelSelectionPrefabs = new[] {
			// id, name, the scene that Play loads, the cost in stars (a card with a cost starts locked)
			Card("GAD7", "Wellbeing check", "", 0),
			Card("Tutorial", "Tutorial", "Tutorial", 0),
			Card("Calibrate", "Calibrate", "Calibrate", 0),
			Card("1", "Level 1", "Level_1_ex", 0),
			Card("Infinite", "Endless", "Level_Infinite", 10),
			Card("Popper", "Orb popper", "PopperGame", 20),
			Card("Level_FinishLine", "Finish line", "Level_FinishLine", 2),
			Card("Level_StormCloud", "Storm clouds", "Level_StormCloud", 6),
			Card("Level_Tornado", "Tornado", "Level_Tornado", 8),
			Card("Level_Blocker", "Blocker", "Level_Blocker", 4),
			Card("Level_JustBreath", "Just breathe", "Level_JustBreath", 2),
			Card("Level_Enemies", "Enemies", "Level_Enemies", 8),
		};
		// listed at feedbackFormPos until feedback is given; its empty id is always unlocked
		lsc.feedbackFormLevel = Card("", "Feedback", "", 0);
		lsc.pipPrefab = Engine.Prefab(new GameObject("Pip", typeof(SpriteRenderer)));
		lsc.swipePrompt = Add<PromptController>("SwipePrompt");
		lsc.doFeedbackPrompt = Add<PromptController>("FeedbackPrompt");
		lsc.doFeedbackPrompt.gameObject.SetActive(false);
		Fill(lsc);
		lsc.fingerSwipeAnimatic.SetActive(false);
		lsc.padlock.gameObject.AddComponent<Animator>();
		StarCounter stars = Add<StarCounter>("Stars");
		stars.gameObject.AddComponent<Text>(); stars.gameObject.AddComponent<NumberRunner>();
		Add<LSCastaway>("Castaway");
		ResetMenu();
		LevelSelectPanels(lsc);
	}

	/// <summary>A level card prefab: its lock overlay, three rating stars, hi-score and cost texts, and a parallax backdrop.</summary>
	static GameObject Card(string id, string name, string levelToLoad, int cost) {
		LevelPrefabController card = new GameObject(name).AddComponent<LevelPrefabController>();
		card.levelId = id; card.levelToLoad = levelToLoad; card.unlockCost = cost;
		card.lockedPrefab = Child(card, "Lock", typeof(Animator), typeof(AnimatorTriggerer));
		card.stars = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) card.stars[i] = Child(card, "Star", typeof(SpriteRenderer), typeof(FadeMeInOut)).GetComponent<SpriteRenderer>();
		card.starOnSprite = new Sprite { name = "StarOn" };
		card.scoreText = Child(card, name + " hi-score", typeof(Text)).GetComponent<Text>();
		card.costText = Child(card, name + " cost", typeof(Text)).GetComponent<Text>();
		Child(card, "Backdrop", typeof(ParalaxScrolling));
		return Engine.Prefab(card.gameObject);
	}
}

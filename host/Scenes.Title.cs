using UnityEngine;

public static partial class Scenes {
	/// <summary>The title screen: a tap fires its Animator's Start trigger; the animation's event (LoadScene) loads the level select, or the opening for a first-time player, through the loading screen.</summary>
	static void Title() {
		TouchController();
		TitleSceneLoadCaller title = Add<TitleSceneLoadCaller>("Title");
		title.gameObject.AddComponent<Animator>();
		title.sceneToLoad = "LevelSelect";
		title.sceneToLoadFirstTap = "NewOpening";
		title.tapScreenToPlay = true;
		Add<SceneLoader>("SceneLoader").loadingScreenScene = "Loading";
	}
}

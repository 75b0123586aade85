public static partial class Scenes {
	/// <summary>The loading screen: its SceneLoader loads the pending scene on its first frame.</summary>
	static void Loading() {
		Add<SceneLoader>("SceneLoader");
	}
}

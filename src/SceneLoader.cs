using UnityEngine;

/// <summary>
/// Each instance registers itself as sl; the static fields carry the pending target across the load
/// into the loading-screen scene.
/// </summary>
public class SceneLoader : MonoBehaviour {
	
	protected delegate void DelegateVoid ();
	
	public bool clearAssetsOnLoad = false;
	public string loadingScreenScene = string.Empty;
	
	protected DelegateVoid updateDelegate = null;
	protected static string loadingScreen_scene2Load = string.Empty;
	protected static int loadingScreen_scene2LoadIdx = -1;
	
	protected static SceneLoader sl;
	protected static Texture2D crossFadeTex = null;
	
	//single static access to load screen
	public static void LoadScene (string sceneName, bool useLoadingScreen = true) {
		
		if (sceneName == string.Empty) {
			return;	
		}
		
		// With no SceneLoader in the current scene, the level loads directly and any pending
		// loading-screen target is cleared.
		if (sl == null) {
			
			ResetLoadingScreenParams();
			
			Application.LoadLevel(sceneName);
			return;
			
		} 
		else {
			sl.P_LoadScene(sceneName, useLoadingScreen);	
		}
		
	}
	
	//single static access to load screen
	public static void LoadScene (int sceneIndex, bool useLoadingScreen = true) {
		
		// Negative indices are ignored; -1 also marks "no pending index" in the static fields.
		if (sceneIndex < 0) {
			return;	
		}
		
		if (sl == null) {
			
			ResetLoadingScreenParams();
			
			Application.LoadLevel(sceneIndex);
			return;
			
		} 
		else {
			sl.P_LoadScene(sceneIndex, useLoadingScreen);	
		}
		
	}
	
	protected static void ResetLoadingScreenParams () {
		loadingScreen_scene2Load = string.Empty;
		loadingScreen_scene2LoadIdx = -1;
	}
	
	protected virtual void P_LoadScene (string sceneName, bool useLoadingScreen) {
		
		//if using loading screen
		if (useLoadingScreen && loadingScreenScene != string.Empty) {
			
			// The loading screen's own SceneLoader reads this static in Awake and loads it on its
			// first Update.
			loadingScreen_scene2Load = sceneName;
			Application.LoadLevel(loadingScreenScene);
			
		} 
		// load level directly if no loading screen wanted
		else {
			
			ResetLoadingScreenParams();
			
			Application.LoadLevel(sceneName);
			
		}
		
	}
	
	
	protected virtual void P_LoadScene (int sceneIndex, bool useLoadingScreen) {
		
		//if using loading screen
		if (useLoadingScreen && loadingScreenScene != string.Empty) {
			
			loadingScreen_scene2LoadIdx = sceneIndex;
			Application.LoadLevel(loadingScreenScene);
			
		} 
		// load level directly if no loading screen wanted
		else {
			
			ResetLoadingScreenParams();
			
			Application.LoadLevel(sceneIndex);
			
		}
		
	}
	
	
	
	// Called when script is being destroyed
	void OnDestroy () {
		
		if (sl == this) {
			sl = null;	
		}
		
	}
	
	protected void Awake () {
		sl = this;
		crossFadeTex = null;
		
		//check if it being loaded by a loading screen
		if (loadingScreen_scene2Load != string.Empty || loadingScreen_scene2LoadIdx != -1) {
			Resources.UnloadUnusedAssets();
			updateDelegate = new DelegateVoid(this.DoLoadingScreen);
		}
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
		
		if (updateDelegate != null) {
			updateDelegate();	
		}
		
	}
	
	protected void DoLoadingScreen () {
		
		if (clearAssetsOnLoad) {
			Resources.UnloadUnusedAssets();	
		}
		
		//loading levels via name
		if (loadingScreen_scene2Load != string.Empty) {
			
			// Cleared first so the load is requested only once, not on every following frame.
			updateDelegate = null;
			
			//we don't call SceneLoader.LoadScene directly to avoid weird things from happening
			//eg: if the next scene doesn't have a SceneLoader, it'll just load that level outright
			P_LoadScene(loadingScreen_scene2Load, false);
		}
		
		//loading levels via scene index
		else if (loadingScreen_scene2LoadIdx != -1) {
			updateDelegate = null;
			
			//we don't call SceneLoader.LoadScene directly to avoid weird things from happening
			//eg: if the next scene doesn't have a SceneLoader, it'll just load that level outright
			P_LoadScene(loadingScreen_scene2LoadIdx, false);
		}
		
	}
	
	
	
}

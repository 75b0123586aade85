using UnityEngine;

public class TitleSceneLoadCaller : MonoBehaviour {
	
	public string sceneToLoad = string.Empty;
	public string sceneToLoadFirstTap = string.Empty;
	public bool tapScreenToPlay = false;
	
	protected Animator anim;
	
	public void LoadScene () {
		
		// First-time players go to sceneToLoadFirstTap if one is set, otherwise to sceneToLoad; an
		// empty name makes SceneLoader.LoadScene do nothing.
		if (PlayerMetaData.IsFirstTime() && sceneToLoadFirstTap != null && sceneToLoadFirstTap != string.Empty) {
			SceneLoader.LoadScene(sceneToLoadFirstTap);
		}
		else if (sceneToLoad != null) {
			SceneLoader.LoadScene(sceneToLoad);
		}
		
	}
	
	protected void OnPress () {
		
		if (anim != null) {
			anim.SetTrigger("Start");
		}
		
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
		
		if (tapScreenToPlay) {
			anim = GetComponent<Animator>();
			
			// Without an Animator no tap is registered.
			if (anim != null) {
				PlayerTouchController ptc = PlayerTouchController.GetPTC();
				if (ptc != null) {
					ptc.AddPressDelegate(OnPress);
				}
			}
		}
		
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
	
	}
	
}

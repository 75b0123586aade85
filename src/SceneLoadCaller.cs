using UnityEngine;

/// <summary>
/// A tap only fires the Start trigger on the Animator; the scene changes only when something calls
/// LoadScene.
/// </summary>
public class SceneLoadCaller : MonoBehaviour {
	
	public string sceneToLoad = string.Empty;
	public bool tapScreenToPlay = false;
	
	protected const string TR_START = "Start";
	
	protected Animator anim;
	
	public void LoadScene () {
		
		if (sceneToLoad != null) {
			SceneLoader.LoadScene(sceneToLoad);
		}
		
	}
	
	protected void OnPress () {
		
		if (anim != null) {
			anim.SetTrigger(TR_START);
		}
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
		
		if (tapScreenToPlay) {
			anim = GetComponent<Animator>();
			// Without an Animator the press delegate is never registered, so tapping does nothing.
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

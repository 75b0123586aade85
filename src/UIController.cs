/*
 * Keeps a static handle to the scene's UI root so other code can reparent objects under it and
 * show, hide or fade its buttons by GameObject name. Fade requests go into fadingNormal as
 * button-to-target-alpha entries; Update then moves each button's normal and disabled color alpha
 * toward its target until it arrives. The Skip button's alpha is remembered in a static field
 * across scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIController : MonoBehaviour {

	protected delegate void UpdateDelegate ();
	
	protected static UIController uic;
	protected Dictionary<Button, float> fadingNormal;
	protected Dictionary<Button, float> fadingDisable;
	
	protected UpdateDelegate updateDelegate = null;
	
	protected float fadeSpd = 0.6f;
	protected float fadeSpdDis = 2f;
	
	/// <summary>
	/// Static, so it outlives the scene; Start reapplies it to any Skip button of a new
	/// UIController.
	/// </summary>
	protected static float currSkipAlpha = 1.0f;
	
	public static void PutAsChild (GameObject go) {
		
		if (uic == null) {
			return;	
		}
		
		// Keeps the object's world position while reparenting.
		go.transform.SetParent(uic.transform, true);
		
		
	}
	
	public void OnPressSkip () {
		currSkipAlpha = 1.0f;
	}
	
	public static void SetButtonInteractable (string name, bool val, bool snapToAlpha = false) {
		
		if (uic == null) {
			return;
		}
		
		// Searches inactive children too, and activates every match even when disabling it, so the
		// fade-out is visible; UpdateFadingCollection deactivates it once it reaches alpha 0.
		Button[] buttons = uic.GetComponentsInChildren<Button>(true);
		
		foreach (Button b in buttons) {
			
			if (b.name == name) {
				b.interactable = val;
				b.gameObject.SetActive(true);
				
			}
		
		}
		
		if (!val) {
		
			if (!snapToAlpha) {
				SetButtonAlpha(name, 0.0f);
			}
			else {
				uic.SnapButtonToAlpha(name, 0.0f);
			}
		
		}
		else {
			
			if (!snapToAlpha) {
				SetButtonAlpha(name, 1.0f);
			}
			else {
				uic.SnapButtonToAlpha(name, 1.0f);
			}
		
		}
		
	}
	
	public static void SetButtonAlpha (string name, float val) {
		
		if (uic == null) {
			return;	
		}
		
		uic.FadeButtonToAlpha(name, val);
		
	}
	
	protected void SnapButtonToAlpha (string name, float val) {
	
		Button[] buttons = GetComponentsInChildren<Button>(true);
		
		foreach (Button b in buttons) {
			
			if (b.name == name) {
				
				if (fadingNormal == null) {
					fadingNormal = new Dictionary<Button, float>();	
				}
				// Recording the target as well lets UpdateFadingCollection see the button as
				// arrived on the next frame, remove it, and deactivate it if the target is 0 and
				// it is not interactable.
				fadingNormal[b] = val;
				
				updateDelegate = UpdateFading;
				
				var colors = b.colors;
				var color = colors.normalColor;
				color.a = val;
				colors.normalColor = color;
				colors.disabledColor = color;
				
				
				b.colors = colors;
				
				
			}
			
		}
		
	} 
	
	protected void FadeButtonToAlpha (string name, float val) {
		
		
		Button[] buttons = GetComponentsInChildren<Button>(true);
		
		foreach (Button b in buttons) {
			
			if (b.name == name) {
				
				if (fadingNormal == null) {
					fadingNormal = new Dictionary<Button, float>();	
				}
				fadingNormal[b] = val;
				
				updateDelegate = UpdateFading;
				
			}
			
		}
		// Only nonzero targets are remembered, so hiding Skip leaves its last visible alpha for
		// the next scene.
		if (val != 0 && name == "Skip") {
			currSkipAlpha = val;
		}
		
	}
	
	
	
	// Awake is called when the script instance is being loaded.
	void Awake () {
		uic = this;
		fadingNormal = new Dictionary<Button, float>();
		fadingDisable = new Dictionary<Button, float>();
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
	
		if (currSkipAlpha != 1.0f) {
			Button[] buttons = GetComponentsInChildren<Button>(true);
			
			foreach (Button b in buttons) {
				
				if (b.name == "Skip") {
					var colors = b.colors;
					var color = colors.normalColor;
					color.a = currSkipAlpha;
					colors.normalColor = color;
					colors.disabledColor = color;
					
					b.colors = colors;
				}
			}
			
		}
		
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
		
		if (updateDelegate != null) {
			updateDelegate();	
		}
		
	}
	
	protected void UpdateFading () {
		
		UpdateFadingCollection(fadingNormal);
		
	}
	
	protected void UpdateFadingCollection (Dictionary<Button, float> collection) {
		
		if (collection == null ||  collection.Count == 0) {
			return;	
		}
		
		var colors = new ColorBlock();
		Color color = new Color();
		
		List<Button> toRemove = null;
		
		foreach (KeyValuePair<Button, float> kvp in collection) {
			
			colors = kvp.Key.colors;
			color = colors.normalColor;
			
			if (kvp.Value == 0f) {
				// Fading out runs at 2 alpha per second and fading in at 0.6, so 1 to 0 takes 0.5
				// s and 0 to 1 about 1.67 s.
				color.a = Mathf.MoveTowards(color.a, kvp.Value, Time.deltaTime * fadeSpdDis);	
			}
			else {
				color.a = Mathf.MoveTowards(color.a, kvp.Value, Time.deltaTime * fadeSpd);	
			}
			
			colors.normalColor = color;
			colors.disabledColor = color;
			
			kvp.Key.colors = colors;
			
			if (Mathf.Approximately(color.a, kvp.Value)) {
				
				if (toRemove == null) {
					toRemove = new List<Button>();	
				}
				
				toRemove.Add(kvp.Key);
				
			}
		}	
		
		// Removal happens after the loop because a dictionary cannot be changed while it is
		// enumerated.
		if (toRemove != null) {
			foreach (Button b in toRemove) {
				if (collection[b] == 0 && b.interactable == false) {
					b.gameObject.SetActive(false);
				}
				collection.Remove(b);
				
			}
		}
		
	}
}

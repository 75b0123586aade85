/*
 * Runs tap-through dialogs: each controller shows its popups one at a time with fades, advancing
 * on every screen press from the PlayerTouchController, while the stayTillEnd objects stay visible
 * for the whole dialog. Instances register in a static list in Awake so StartDialog can start them
 * by id, and finishing calls the onComplete delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapTapDialogController : MonoBehaviour  {
	
	public delegate void DelegateVoid ();
	public static List<TapTapDialogController> dialogList; 
	
	public string id = string.Empty;
	
	public PlayerTouchController playerTouchController;
	public bool playOnStart = false;
	public FadeMeInOut[] stayTillEnd;
	public FadeMeInOut[] popups;
	public bool stopAtEnd = false;
	
	protected int currDialogIdx = -1;
	protected bool running = false;
	protected DelegateVoid onComplete;
	protected DelegateVoid onStartDelegates;
	
	/// <summary>
	/// Starts every registered controller whose id matches, so one call can start several; does
	/// nothing before any controller has awoken.
	/// </summary>
	public static void StartDialog (string id, DelegateVoid onComplete = null) {
		
		if (dialogList == null || dialogList.Count == 0) {
			return;	
		}
		
		foreach (TapTapDialogController ttdc in dialogList) {
			if (ttdc.id == id) {
				ttdc.StartThisDialog(onComplete);
			}
		}
		
	}
	
	
	protected void StartThisDialog (DelegateVoid onComplete = null) {
		
		gameObject.SetActive(true);
		
		if (onComplete != null) {
			this.onComplete += onComplete;	
		}
		
		// With no popups the dialog completes at once: onComplete runs before the start delegates,
		// and running stays false so presses do nothing.
		if (popups == null || popups.Length == 0) {
			if (this.onComplete != null) {
				this.onComplete();	
			}
			if (this.onStartDelegates != null) {
				this.onStartDelegates();	
			}
			return;
		}
		
		running = true;
		if (stayTillEnd != null) {
			foreach (FadeMeInOut fio in stayTillEnd) {
				fio.FadeIn(0.5f);	
			}
		}
		
		currDialogIdx = 0;
		if (popups[0] != null) {
			popups[0].FadeIn(0.5f);
		}
		
		if (onStartDelegates != null) {
			onStartDelegates();	
		}
		
	}
	
	public void AddOnStartDelegate (DelegateVoid del) {
		
		if (onStartDelegates == null) {
			onStartDelegates = del;	
		}
		else {
			onStartDelegates += del;	
		}
		
	}
	
	public void AddOnCompleteDelegate (DelegateVoid del) {
		
		if (onComplete == null) {
			onComplete = del;	
		}
		else {
			onComplete += del;	
		}
		
	}
	
	protected void OnPress () {
		NextDialog();
	}
	
	protected void NextDialog () {
	
		if (!running) {
			return;	
		}
		
		// With stopAtEnd the last popup stays on screen and further presses are ignored.
		if (stopAtEnd && currDialogIdx == popups.Length - 1) {
			return;	
		}
		
		if (popups[currDialogIdx] != null) {
			popups[currDialogIdx].FadeOut(0.5f);
		}
		
		currDialogIdx++;
		
		// Past the last popup: hide the persistent objects, stop reacting to presses and report
		// completion.
		if (currDialogIdx >= popups.Length) {
			
			if (this.stayTillEnd != null) {
				foreach (FadeMeInOut fio in stayTillEnd) {
					fio.FadeOut(0.5f);	
				}
			}
			
			running = false;
			
			if (onComplete != null) {
				onComplete();	
			}
			
			return;
			
		}
		
		if (popups[currDialogIdx] != null) {
			popups[currDialogIdx].FadeIn(0.5f);
		}
		
		// Example with three popups and stopAtEnd: presses move 0 to 1 to 2, onComplete fires on
		// reaching 2, and the next press returns early above.
		if (currDialogIdx == popups.Length - 1 && stopAtEnd && onComplete != null) {
			onComplete();
		}
		
	}
	
	protected void PrevDialog () {
		
		// Steps back one popup; at the first popup it does nothing.
		if (!running || currDialogIdx <= 0) {
			return;	
		}
		
		if (popups[currDialogIdx] != null) {
			popups[currDialogIdx].FadeOut(0.5f);
		}
		
		currDialogIdx--;
		
		if (popups[currDialogIdx] != null) {
			popups[currDialogIdx].FadeIn(0.5f);
		}
		
	}
	
	// Called when script is being destroyed
	void OnDestroy () {
		
		if (dialogList != null && dialogList.Contains(this)) {
			dialogList.Remove(this);	
		}
				
	}
	
	
	// Awake is called when the script instance is being loaded.
	void Awake () {
		
		if (dialogList == null) {
			dialogList = new List<TapTapDialogController>();	
		}
		
		dialogList.Add(this);
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
		
		if (playerTouchController == null) {
			playerTouchController = PlayerTouchController.GetPTC();	
		}
		if (playerTouchController == null) {
			Debug.LogError("Player touch controller is null!!");	
		} 
		else {
			playerTouchController.AddPressDelegate(OnPress);
		}
		
		if (playOnStart) {
			StartThisDialog();
		}
		
		
		
	}
		
}

/*
 * Base class for level modules that the combination controller drives through per-phase begin and
 * update hooks. Init stores the parent controller and copies its player path and boat.
 * FirstActivate and TryDeactivate switch the GameObject on and off, and IsCompleted returns false
 * unless a subclass overrides it. The timer helpers pass calls on to the parent; if Init has not
 * run, they log an error and return a fallback value.
 */
using UnityEngine;

public class ModuleBase : MonoBehaviour {

	protected PlayerPathController playerPather;
	protected LvlCombinationBController parentBController;
	protected GameObject playerBoat;
	public string eventAct = string.Empty;

	public virtual void OnPlayerDeath(){
	}

	public virtual void ForceEnd(){
	}

	public virtual bool TryDeactivate(){
		this.gameObject.SetActive (false);
		return true;
	}

	public virtual void FirstActivate(){
		this.gameObject.SetActive (true);
	}

	/// <summary>
	/// Must be called before the timer helpers are used, or parentBController is still null.
	/// </summary>
	public virtual void Init(LvlCombinationBController par){
		parentBController = par;
		playerPather = par.playerPather;
		playerBoat = par.playerBoat;
	}
	/// <summary>
	/// This overload is empty and stores nothing, so a module set up only through it has a null
	/// parentBController.
	/// </summary>
	public virtual void Init(LvlExhaleCombinationBController par){
	}

	public virtual bool IsCompleted(){
		return false;
	}

	// StateDelegates
	public virtual void OnStartBegin(){
	}
	public virtual void OnStartUpdate(){
	}
	public virtual void OnRiseBegin(){
	}
	public virtual void OnRiseUpdate(){
	}
	public virtual void OnHoldBegin(){
	}
	public virtual void OnHoldUpdate(){
	}
	public virtual void OnWaitDropBegin(){
	}
	public virtual void OnWaitDropUpdate(){
	}
	public virtual void OnDropBegin(){
	}
	public virtual void OnDropUpdate(){
	}
	public virtual void OnLowHoldBegin(){
	}
	public virtual void OnLowHoldUpdate(){
	}
	/// <summary>
	/// By default every release counts as valid.
	/// </summary>
	public virtual bool IsValidRelease(){
		return true;
	}

	void Update(){
	}

	protected float GetTimer(){
		if (parentBController == null) {
			Debug.LogError ("parentBController is null!");
			return 0f;
		}
		return parentBController.GetTimer ();
	}

	protected float GetStartTimer(){
		if (parentBController == null) {
			Debug.LogError ("parentBController is null!");
			// The fallback here is 0.1 rather than the 0 that the other two helpers return.
			return .1f;
		}
		return parentBController.GetStartTime ();
	}

	protected float GetPressTime(){
		if (parentBController == null) {
			Debug.LogError ("parentBController is null!");
			return 0f;
		}
		return parentBController.GetPressTime ();
	}
}

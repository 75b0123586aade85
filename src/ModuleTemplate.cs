/*
 * Skeleton module whose phase hooks all do nothing and which never reports completion. Unlike the
 * base class, TryDeactivate leaves the GameObject active and just returns true.
 */
using UnityEngine;
public class ModuleTemplate : ModuleBase {

	protected GlobalSettings.DelegateVoid updateDelegate;

	public override bool TryDeactivate(){
		return true;
	}
	public override void FirstActivate(){
		this.gameObject.SetActive (true);
	}
	public override void Init(LvlCombinationBController par){
		this.parentBController = par;
		this.playerPather = par.playerPather;
		this.playerBoat = par.playerBoat;
	}
	public override bool IsCompleted(){
		return false;
	}

	// StateDelegates
	public override void OnStartBegin(){
	}
	public override void OnStartUpdate(){
	}
	public override void OnRiseBegin(){
	}
	public override void OnRiseUpdate(){
	}
	public override void OnHoldBegin(){
	}
	public override void OnHoldUpdate(){
	}
	public override void OnDropBegin(){
	}
	public override void OnDropUpdate(){
	}
	public override void OnLowHoldBegin(){
	}
	public override void OnLowHoldUpdate(){
	}
	public override bool IsValidRelease(){
		return true;
	}

	/// <summary>
	/// Nothing here assigns updateDelegate, so Update does nothing unless a subclass sets it.
	/// </summary>
	protected void Update(){
		if (this.updateDelegate != null) {
			this.updateDelegate ();
		}
	}

}

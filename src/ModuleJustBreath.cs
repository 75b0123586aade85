/*
 * Module whose phase hooks all do nothing and which completes once the win-condition score reaches
 * targetScore. Activating and deactivating only switch the GameObject on and off, and Update calls
 * updateDelegate if one is set, which nothing in this class does.
 */
using UnityEngine;
/// <summary>
/// Module with no phase behaviour; it completes once the score reaches targetScore.
/// </summary>
public class ModuleJustBreath : ModuleBase {

	protected GlobalSettings.DelegateVoid updateDelegate;
	public int targetScore = 100;

	public override bool TryDeactivate(){
		this.gameObject.SetActive (false);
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
		// The test uses >=, so going past the target still counts; with the default of 100, a
		// score of exactly 100 completes the module.
		if (WinConController.CurrScore () >= targetScore) {
			return true;
		}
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

	protected void Update(){
		if (this.updateDelegate != null) {
			this.updateDelegate ();
		}
	}

}

using UnityEngine;

/// <summary>
/// Coins link into a chain whatever the spawn order: whichever of two neighbours spawns second
/// makes the link.
/// </summary>
public class TPRRaymanCoins : TemplatePrefabReplacer {
	
	public bool raymanGolded;
	public TPRRaymanCoins raymanNext;
	
	protected RaymanCoins prevCoin;
	
	public void SetPrevCoin (RaymanCoins rc) {
		prevCoin = rc;
	}
	
	protected override void Init () {
		
		if (child == null) {
			return;	
		}
		
		RaymanCoins rc = child.GetComponent<RaymanCoins>();
		if (rc == null) {
			return;	
		}
		
		//link the coin before this one to the spawned coin
		if (prevCoin != null) {
			prevCoin.nextCoin = rc;
			prevCoin.ReInit();
		}
		
		rc.golded = raymanGolded;
		
		//link to the next coin if it has already spawned, else let it link back to us
		if (raymanNext != null && raymanNext.GetChild() != null) {
			RaymanCoins nextRc = raymanNext.GetChild().GetComponent<RaymanCoins>();
			rc.nextCoin = nextRc;
		}
		else if (raymanNext != null) {
			raymanNext.prevCoin = rc;
		}
		
		// Runs after golded and nextCoin are assigned.
		rc.ReInit();
		
	}
	
}

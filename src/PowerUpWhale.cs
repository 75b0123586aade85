/*
 * On pickup, sends the boat underwater, pings zero points, then destroys itself, even without a
 * player.
 */
using UnityEngine;

public class PowerUpWhale : SimplePickup{

	public PowerUpWhale(){}

	override protected void DoPickup(PlayerBoatMovement pbm)
	{
		if(pbm != null){
			pbm.SetBoatUnderwater(true);
			pbm.PingPoints(0, 0);
		}

		Destroy(this.gameObject);
	}
}

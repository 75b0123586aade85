/*
 * When the player collects it, awards its points with a zero multiplier, turns every swappable
 * pickup into an obstacle and every swappable obstacle into a pickup at the same spot and parent,
 * queues its small symbol for the score screen, and destroys itself. Both object lists are fetched
 * before either swap loop runs.
 */
using UnityEngine;

public class PickupSwapper : SimplePickup {
	public GameObject pickupPrefab;//target prefabs to swap into
	public GameObject obstaclePrefab;//target prefabs to swap into

	public PickupSwapper(){}

	override protected void DoPickup(PlayerBoatMovement pbm)
	{
		if(pbm == null){
			return;}
		pbm.PingPoints(points,0);
		Swap();

		if(smallSymbolPrefab != null){
			ExhaleScoreScreen.AddSymbolPrefab(smallSymbolPrefab);
		}	

		Destroy(this.gameObject);
	}

	protected void Swap(){

		// Swapping needs both target prefabs; if either is missing nothing is swapped, but
		// DoPickup still scores and destroys this object.
		if(obstaclePrefab == null || pickupPrefab == null){ return;}

		SimplePickup[] pickups = SimplePickup.GetList();
		ObstacleController[] obstacles = ObstacleController.GetList();

		GameObject go;

		foreach (SimplePickup pickup in pickups)//swap all pickups into obstacles
		{
			if(pickup == null || !pickup.canSwap){ continue;}
			go = GameObject.Instantiate(obstaclePrefab,pickup.transform.position, obstaclePrefab.transform.rotation) as GameObject;
			// Copying the parent keeps the new obstacle in the same hierarchy the pickup lived in.
			go.transform.parent = pickup.transform.parent;

			ObjectPooling.S_ReturnObjToPool(pickup.gameObject);
		}

		foreach (ObstacleController obstacle in obstacles)//swap all obstacles into pickups
		{

			if(obstacle == null || !obstacle.canSwap){ continue;}
			go = ObjectPooling.S_GetObjFromPool(pickupPrefab);
			go.transform.position = obstacle.transform.position;
			go.transform.parent = obstacle.transform.parent;

			MonoBehaviour.Destroy(obstacle.gameObject);
		}

	}
}

/*
 * Flags whether the ship is inside this trigger and remembers its boat movement, which
 * PointsTunnel reads through hasTouch and GetPBM.
 */
using UnityEngine;

public class PointsTunnelEnd : MonoBehaviour {

	public bool hasTouch;
	protected PlayerBoatMovement pbm;

	public PlayerBoatMovement GetPBM(){
		return pbm;
	}

	protected void OnTriggerEnter2D(Collider2D other){
		if(other.tag != "Ship"){return;}

		hasTouch = true;

		pbm = other.GetComponent<PlayerBoatMovement>();
	}

	protected void OnTriggerExit2D(Collider2D other){

		if(other.tag != "Ship"){return;}

		hasTouch = false;
	}
}

/*
 * Collects pickups it brushes past and, when hit by the ship, can release them and switch from its
 * entering movement to its runaway movement.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointsGoblin : MonoBehaviour {

	public MonoBehaviour enterWalker;
	public MonoBehaviour runawayWalker;
	public List<FollowTarget> grabs;

	public bool stopCollectingOnHit;
	public bool runAwayOnHit;

	protected bool bumped;

	// Use this for initialization
	void Start () {
		grabs = new List<FollowTarget>();	
	}
	
	protected void OnTriggerEnter2D(Collider2D other){

		// Once bumped, every later trigger is ignored.
		if(bumped){ return;}

		if(other.tag == "Pickup"){
			// A pickup that already has a FollowTarget keeps its existing target and offset; only
			// newly added ones follow this object, offset randomly within -1 to 1 on each axis.
			FollowTarget ft = other.GetComponent<FollowTarget>();
			if(ft == null){
				ft = other.gameObject.AddComponent<FollowTarget>();
				ft.target = this.gameObject;
				ft.offset = new Vector3(Random.Range(-1f,1),Random.Range(-1f,1));
			}
			grabs.Add (ft);
		}


		if(other.tag == "Ship")
		{
			if(stopCollectingOnHit){
				bumped = true;
				foreach (FollowTarget ft in grabs)
				{
					if(ft != null){
						ft.enabled=false;
					}
				}
			}

			if(runAwayOnHit && runawayWalker != null){
				enterWalker.enabled = false;
				runawayWalker.enabled = true;
			}
		}
	}
}

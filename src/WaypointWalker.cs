using UnityEngine;

/// <summary>
/// Moves this object at a steady speed to nextWp, then on along the waypoints' nextWp links. Each
/// arrival at a waypoint runs the reach callbacks. It walks only while enabled, so a listener may
/// switch it off on arrival and on again to go to the next waypoint.
/// </summary>
public class WaypointWalker : MonoBehaviour {
	public Waypoint nextWp;
	// Units per second.
	protected float speed = 3f;

	protected GlobalSettings.DelegateVoid reachWpDelegate;

	public void AddReachWPDelegate(GlobalSettings.DelegateVoid del) {
		reachWpDelegate += del;
	}

	void Update() {
		if (nextWp == null) {
			return;
		}
		Vector3 target = nextWp.transform.position;
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (transform.position != target) {
			return;
		}
		nextWp = nextWp.nextWp;
		if (reachWpDelegate != null) {
			reachWpDelegate();
		}
	}
}

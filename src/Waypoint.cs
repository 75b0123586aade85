using UnityEngine;

/// <summary>
/// A point on a path; nextWp links to the next one, and the last has none.
/// </summary>
public class Waypoint : MonoBehaviour {
	public Waypoint nextWp;
}
